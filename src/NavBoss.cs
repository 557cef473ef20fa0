/*
 * Drives a boss enemy through pursuit, shooting, escape and destruction, chosen from its squared
 * distance to the player or from HP dropping below zero. The pursuit, shot and escape states each
 * run a distance check in Execute and call ChangeState when the requested state differs, while
 * their Enter and Exit pair up changes to the missile launchers, agent speed, stopping and leg
 * animation. Entering the shot state fires one gun, chosen and timed from the distance, through a
 * coroutine that itself picks the next state when its time runs out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public enum NavBossState
{
    PURSUIT,
    SHOT,
    ESCAPE,
    DSTROY
}

public class NavBoss : StatefulObjectBase<NavBoss, NavBossState>
{
    public int    HP; //ユニットの体力
    private Transform player; //プレイヤーの状態格納用変数
    /// <summary>
    /// These levels are compared with sqrMagnitude, so they are squared distances: an escapeLevel
    /// of 25 means fleeing inside 5 units.
    /// </summary>
    [SerializeField] private float escapeLevel; //逃走状態に移行するためのレベル(critical range)
    [SerializeField] private float shotLevel;   //撃退状態に移行するためのレベル(warning range)
    [SerializeField] private float pursuitLevel;     //追撃状態に移行するためのレベル
    [SerializeField] private float outOfLevel; //クリティカルレンジとシフトレンジの間に行くと追撃状態へ戻る

    //////指定状態になる原理は敵の召喚時に指定されたレンジが変化していく。////////

    // このスクリプトがアタッチされているGameObjectのtransformのキャッシュ用変数
    private Transform upperBody; //キャラクターの上半身用変数
    private Transform lowerBody; //キャラクターの下半身用変数
    [SerializeField] private Animator legs; //キャラクターの脚部のanimetor変数

    /// <summary>
    /// The requested next state, written by AreaCheck and LevelCheck; it may differ from the state
    /// the machine is running.
    /// </summary>
    private NavBossState state; // ユニットの状態

    private NavMeshAgent navAgent; //  ユニットの進行用
    private float lowerBodyRotateSpeed = 1f; // 下半身用
    private float upperBodyRotateSpeed = 2f; // 上半身用
    private float shotUpperBodyRotateSpeed = .5f;
    [SerializeField] private BossGun[] gun; // ユニットの射撃用銃口
    [SerializeField] private LaunchMissiles[] missile; // ユニットのミサイル用銃口

    private int duration, type;
    [SerializeField] private Destroyer destoryer;

    // Start is called before the first frame update
    private void Start()
    {
        Initialize();
    }

    //初期化処理
    public void Initialize()
    {
        // プレイヤーの座標を取得
        player = GameObject.FindWithTag("Player").transform;

        // Scales with difficulty: difficulty 3 gives 30000.
        HP = 10000 * Title.Difficulty;

        // 上半身と下半身に関するTransformの参照を取得
        upperBody = transform.Find("ParentBody");
        lowerBody = transform.Find("BossLegs");

        navAgent = GetComponent<NavMeshAgent>();
        stateList.Add(new StatePursuit(this));
        stateList.Add(new StateShot(this));
        stateList.Add(new StateEscape(this));
        stateList.Add(new StateDestroy(this));
        stateMachine = new StateMachine<NavBoss>();

        for (int i = 0; i < gun.Length; ++i)
        {
            // Each gun i gets the Resources asset unitdata/BossData followed by its index.
            gun[i].Starter(Resources.Load<BossWeaponData>("unitdata/BossData" + i));
        }

        state = NavBossState.PURSUIT;
        ChangeState(state);
    }

    /// <summary>
    /// Picks exactly one band: below escapeLevel is ESCAPE, from there up to shotLevel is SHOT,
    /// beyond is PURSUIT; if escapeLevel exceeds shotLevel the SHOT band is empty.
    /// </summary>
    private void AreaCheck()
    {
        if ((transform.position - player.position).sqrMagnitude < escapeLevel)
        {
            state = NavBossState.ESCAPE;
        }
        else if (escapeLevel <= (transform.position - player.position).sqrMagnitude &&
                 (transform.position - player.position).sqrMagnitude < shotLevel)
        {
            state = NavBossState.SHOT;
        }
        else if (shotLevel <= (transform.position - player.position).sqrMagnitude)
        {
            state = NavBossState.PURSUIT;
        }
    }

    //レンジのみ迦具となるレベル
    private void LevelCheck()
    {
        // Sets state only at the edges: inside escapeLevel gives ESCAPE, beyond outOfLevel gives
        // PURSUIT, and in between the state is left as it was, so shooting continues across that
        // band; if both tests pass, PURSUIT wins because it is checked second.
        if ((transform.position - player.position).sqrMagnitude < escapeLevel)
        {
            state = NavBossState.ESCAPE;
        }

        if (outOfLevel < (transform.position - player.position).sqrMagnitude)
        {
            state = NavBossState.PURSUIT;
        }
    }

    // 攻撃を食らった処理
    public void takeDamage(int damage)
    {
        HP -= damage;
        // HP must go below zero, not just reach it; the state test keeps later hits from entering
        // DSTROY again.
        if (HP < 0 && !IsCurrentState(NavBossState.DSTROY))
        {
            ChangeState(NavBossState.DSTROY);
        }
    }

    private void selectShot()
    {
        setShotPara();
    }

    private void setShotPara()
    {
        duration = (int) ((transform.position - player.position).magnitude);
        // Maps the whole-unit distance to 5 to 11 seconds and type to gun 0, 1 or 2: at 23.4
        // units, 23 % 7 is 2, so duration is 7 and type is 1. Adding 7 and taking % 7 again would
        // keep a negative value in 0 to 6.
        duration = ((duration % 7) + 7) % 7 + 5;
        type     = duration % 3;
    }

    private void resetShots()
    {
        for (int i = 0; i < 3; ++i)
        {
            resetShot(i);
        }
    }

    private void resetShot(int t)
    {
        gun[t]._shot = false;
    }

    private void setShots()
    {
        for (int i = 0; i < 3; ++i)
        {
            setShot(i);
        }
    }

    private void setShot(int t)
    {
        gun[t]._shot = true;
    }

    private void setMissile()
    {
        missile[0].enable = true;
        missile[1].enable = true;
    }

    private void resetMissile()
    {
        missile[0].enable = false;
        missile[1].enable = false;
    }

    /// <summary>
    /// Fires gun t for duration seconds, then lets AreaCheck choose the next state from distance
    /// alone and passes it to ChangeState, so shooting can end by time as well as by range.
    /// </summary>
    private IEnumerator SHOT(int t)
    {
        setShot(t);
        yield return new WaitForSeconds(duration);
        resetShot(t);
        AreaCheck();
        ChangeState(state);
    }

    private class StatePursuit : State<NavBoss>
    {
        public StatePursuit(NavBoss owner) : base(owner)
        {
        }

        public override void Enter()
        {
            Debug.Log(owner.state);
            owner.setMissile();
        }

        public override void Execute()
        {
            // 下半身の振り向き処理
            var lowerTarget  = owner.player.position - owner.lowerBody.position;
            // Zeroing y limits the turn to yaw toward the player.
            lowerTarget.y = 0;
            Quaternion lower = Quaternion.FromToRotation(Vector3.forward, lowerTarget);

            // Lerp with speed times deltaTime closes a fraction of the remaining turn each frame,
            // so the turn slows as it nears the target.
            owner.lowerBody.rotation = Quaternion.Lerp(owner.lowerBody.rotation, lower,
                                                       owner.lowerBodyRotateSpeed * Time.deltaTime);

            // 上半身の振り向き処理
            var upperTarget = owner.player.position - owner.upperBody.position;
            upperTarget.y = 0;
            var upper = Quaternion.FromToRotation(Vector3.forward, upperTarget);

            owner.upperBody.rotation = Quaternion.Lerp(owner.upperBody.rotation, upper,
                                                       owner.upperBodyRotateSpeed * Time.deltaTime);


            // パスが無効でなければ、目的地を再設定し移動を開始する
            if (!owner.navAgent.pathPending)
            {
                owner.navAgent.SetDestination(owner.player.position);
            }

            owner.AreaCheck();
            if (owner.state != NavBossState.PURSUIT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
            owner.resetMissile();
        }
    }

    private class StateShot : State<NavBoss>
    {
        public StateShot(NavBoss owner) : base(owner)
        {
        }

        public override void Enter()
        {
            Debug.Log(owner.state);
            //移動を止める
            owner.navAgent.isStopped = true;
            //射撃パターン選択
            owner.selectShot();
            // Starting by name lets Exit stop it with StopCoroutine("SHOT"); the _shot test skips
            // starting when that gun is already firing.
            if (!owner.gun[owner.type]._shot)
            {
                owner.StartCoroutine("SHOT", owner.type);
            }

            Debug.Log(owner.duration);
            Debug.Log(owner.type);

            owner.legs.speed = 0;
        }

        public override void Execute()
        {
            var upperTarget = owner.player.position - owner.upperBody.position;
            upperTarget.y = 0;
            var upperRotation = Quaternion.FromToRotation(Vector3.forward, upperTarget);

            // 緩やかに回転
            owner.upperBody.rotation = Quaternion.Lerp(owner.upperBody.rotation, upperRotation,
                                                       owner.shotUpperBodyRotateSpeed * Time.deltaTime);

            // The wider LevelCheck band, not AreaCheck, decides when shooting ends.
            owner.LevelCheck();
            if (owner.state != NavBossState.SHOT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
            owner.legs.speed = 1;
            owner.navAgent.isStopped = false;
            // Leaving by range also switches the chosen gun off and stops its timer.
            owner.resetShot(owner.type);
            owner.StopCoroutine("SHOT");
        }
    }

    private class StateEscape : State<NavBoss>
    {
        public StateEscape(NavBoss owner) : base(owner)
        {
        }

        public override void Enter()
        {
            // Turning updateRotation off lets the agent move the boss without turning it, so the
            // body parts can keep facing the player while it retreats.
            Debug.Log(owner.state);
            //自動回転を止めて、逃走処理を行う。
            owner.navAgent.updateRotation =  false;
            owner.navAgent.speed          *= 2; //移動速度を2倍にする

            owner.setMissile();
        }

        public override void Execute()
        {
            // 下半身の振り向き処理
            var lowerTarget  = owner.player.position - owner.lowerBody.position;
            lowerTarget.y = 0;
            Quaternion lower = Quaternion.FromToRotation(Vector3.forward, lowerTarget);

            owner.lowerBody.rotation = Quaternion.Lerp(owner.lowerBody.rotation, lower,
                                                       owner.lowerBodyRotateSpeed * Time.deltaTime);

            // 上半身の振り向き処理
            var upperTarget = owner.player.position - owner.upperBody.position;
            upperTarget.y = 0;
            var upper = Quaternion.FromToRotation(Vector3.forward, upperTarget);

            owner.upperBody.rotation = Quaternion.Lerp(owner.upperBody.rotation, upper,
                                                       owner.upperBodyRotateSpeed * Time.deltaTime);

            // パスが無効でなければ、目的地を再設定し移動を開始する
            Vector3 Ntarget = owner.transform.position * 2 - owner.player.position;
            // Ntarget mirrors the player through the boss: boss at (10,0,0) and player at (4,0,0)
            // give (16,0,0), as far beyond the boss as the player is behind it, kept at the
            // player's height.
            Ntarget.y = owner.player.position.y;
            if (!owner.navAgent.pathPending)
            {
                owner.navAgent.SetDestination(Ntarget);
            }

            owner.AreaCheck();

            if (owner.state != NavBossState.ESCAPE)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
            owner.resetMissile();
            // Halving undoes the doubling in Enter, so the two must stay paired.
            owner.navAgent.speed /= 2; //元の移動速度に戻す
            owner.navAgent.updateRotation = true;
        }
    }


    private class StateDestroy : State<NavBoss>
    {
        public StateDestroy(NavBoss owner) : base(owner)
        {
        }

        /// <summary>
        /// EnemyInsight.Destroyed and Destroyer.BigDestroyed run before the GameObject itself is
        /// destroyed.
        /// </summary>
        public override void Enter()
        {
            //撃退処理
            owner.GetComponent<EnemyInsight>().Destroyed();
            owner.destoryer.BigDestroyed(owner.transform.position);
            //キャラクターを消去する
            Destroy(owner.gameObject);
        }

        public override void Execute()
        {
        }

        public override void Exit()
        {
        }
    }
}
