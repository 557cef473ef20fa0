/*
 * Drives a tank enemy that pursues, shoots at or backs away from the player depending on its
 * squared distance, moving its transform directly along the ground. In all three states the head
 * yaws toward the player and, while the head faces within 45 degrees of it, the barrel pitches to
 * the player's elevation, clamped at 45 degrees; the body also turns in pursuit and escape. While
 * shooting, a coroutine waits three seconds and then launches one physics missile, guarded by
 * IsShot so only one wait runs at a time, and each Execute ends with AreaCheck choosing the next
 * state.
 */
using System.Collections;
using UnityEngine;

public enum TankState
{
    PURSUIT,
    SHOT,
    ESCAPE
}

public class TankEnemy : StatefulObjectBase<TankEnemy, TankState>
{
    private int HP;                              //ユニットの体力
    private Transform player;                    //プレイヤーの状態格納用変数
    private GameObject missile;                   //ミサイルの設定
    /// <summary>
    /// True from the start of a SHOT coroutine until its missile is launched; it keeps StateShot
    /// from starting another.
    /// </summary>
    private bool IsShot;            
    private float speed = 1f;                     //移動速度
    /// <summary>
    /// These speeds are Lerp factors per second, not degrees; the head and barrel at 4 close the
    /// gap faster than the body at 2.
    /// </summary>
    private float bodyRotateSpeed = 2f;           //足の回転速さ
    private float headRotateSpeed = 4f;           //頭の回転速さ
    private float barrelRotateSpeed = 4f;         //主砲の回転速さ
    /// <summary>
    /// Squared distances: 16 and 64 put the escape and shot boundaries at 4 and 8 units.
    /// </summary>
    private float escapeLevel = 16;               //逃走状態に移行するためのレベル(critical range)
    private float shotLevel   = 64;               // 撃退状態に移行するためのレベル(warning range)
                                                   //////指定状態になる原理は敵の召喚時に指定されたレンジが変化していく。////////

    // このスクリプトがアタッチされているGameObjectのtransformのキャッシュ用変数
    private Transform head;   // キャラクターの頭用変数
    private Transform body;   // キャラクターの足用変数
    private Transform barrel; // キャラクターの砲塔用変数

    /// <summary>
    /// The requested next state from AreaCheck, not necessarily the one the machine is running.
    /// </summary>
    private TankState state;  // ユニットの状態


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

        HP = 100;

        IsShot = false;
        // The missile prefab comes from Resources at Prefabs/TankMissile and is instantiated by
        // SHOT.
        missile = Resources.Load<GameObject>("Prefabs/TankMissile");

        // 頭、足、砲塔に関するTransformの参照を取得
        head   = transform.Find("Head");
        body   = transform.Find("Body");
        // The barrel is a child of Head, which is why its pitch is applied as localRotation on top
        // of the head's yaw.
        barrel = transform.Find("Head/MainGun");

        stateList.Add(new StatePursuit(this));
        stateList.Add(new StateShot(this));
        stateList.Add(new StateEscape(this));
        stateMachine = new StateMachine<TankEnemy>();

        state = TankState.PURSUIT;
        ChangeState(state);
    }

    /// <summary>
    /// Example: a player 6 units away gives a squared distance of 36, which falls between 16 and 64
    /// and selects SHOT.
    /// </summary>
    private void AreaCheck()
    {
        if ((transform.position - player.position).sqrMagnitude < escapeLevel)
        {
            state = TankState.ESCAPE;
        }
        else if (escapeLevel <= (transform.position - player.position).sqrMagnitude &&
                 (transform.position - player.position).sqrMagnitude < shotLevel)
        {
            state = TankState.SHOT;
        }
        else if (shotLevel <= (transform.position - player.position).sqrMagnitude)
        {
            state = TankState.PURSUIT;
        }
    }

    private IEnumerator SHOT()
    {
        // Set before the wait so the Execute calls made every frame during the three seconds see
        // it and start no second coroutine.
        IsShot = true;
        yield return new WaitForSeconds(3f);
        // The direction is taken after the wait, so the missile aims where the player is at
        // launch, and it spawns one unit from the tank's centre along that line.
        Vector3 dis = (player.position - transform.position).normalized;
        GameObject obj =
            Instantiate(missile, transform.position + dis, Quaternion.identity);
        obj.transform.LookAt(player);
        // LookAt points the forward axis at the player; turning 90 degrees about local x then
        // leaves the local up axis pointing there instead.
        obj.transform.Rotate(90, 0, 0);
        obj.GetComponent<Rigidbody>()
           .AddForce(dis * 100f);
        // Cleared after launch so the next Execute in SHOT starts another three-second cycle.
        IsShot = false;
    }


    private class StatePursuit : State<TankEnemy>
    {
        public StatePursuit(TankEnemy owner) : base(owner)
        {
        }

        public override void Enter()
        {
        }

        public override void Execute()
        {
            // Flattened to the ground plane so the body only yaws.
            var targetBody = owner.player.position - owner.body.position;
            targetBody.y = 0;
            var bodyRotation = Quaternion.FromToRotation(Vector3.forward, targetBody);

            // 緩やかに回転
            owner.body.rotation = Quaternion.Lerp(owner.body.rotation, bodyRotation,
                                                  owner.bodyRotateSpeed * Time.deltaTime);

            var targetHead = owner.player.position - owner.head.position;
            targetHead.y = 0;
            var headRotation = Quaternion.FromToRotation(Vector3.forward, targetHead);

            // 緩やかに回転
            owner.head.rotation = Quaternion.Lerp(owner.head.rotation, headRotation,
                                                  owner.headRotateSpeed * Time.deltaTime);

            //砲塔のプレイヤーに対する縦方向の角度を求め回転させる。
            var distance = owner.player.position - owner.barrel.position;
            //砲塔が敵と正面に向き合っているかの角度を求める。
            float barrelangleX = Vector3.Angle(owner.head.forward, new Vector3(distance.x, 0, distance.z));
            // Outside this 45 degree cone the barrel keeps whatever pitch it last had.
            if (barrelangleX < 45f)
            {
                //主砲が敵の方角に向いているのかの角度を求める
                float barrelangleY = Vector3.Angle(new Vector3(distance.x, 0, distance.z), distance);
                //up方向
                if (barrelangleY < 45f)
                {
                    //距離を三平方で求める。(プレイヤーの位置から一定の高度から見た距離)
                    float aimDis = Mathf.Sqrt(distance.sqrMagnitude - Mathf.Pow(distance.y, 2f));
                    // aimDis is the horizontal distance, so (0, y, aimDis) keeps the player's
                    // elevation with no sideways part, leaving the barrel to pitch only within the
                    // head; for distance (3, 3, 4), aimDis is 5 and the elevation about 31
                    // degrees.
                    distance.x = 0;
                    distance.z = aimDis;
                    targetBody = distance;
                    var barrelrotation = Quaternion.FromToRotation(Vector3.forward, targetBody);
                    // 緩やかに回転
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, barrelrotation,
                                                                 owner.barrelRotateSpeed * Time.deltaTime);
                }
                //upの回転限界
                else if (45f < barrelangleY && barrelangleY < 90f)
                {
                    // Steeper than 45 degrees, the target is clamped to (0, ±1, 1), exactly 45
                    // degrees up or down since tan 45 is 1; an elevation of exactly 45 degrees
                    // matches neither branch and leaves the barrel as it is.
                    if (distance.y > 0)
                    {
                        distance.y = Mathf.Tan(45f * Mathf.Deg2Rad);
                    }
                    else
                    {
                        distance.y = -Mathf.Tan(45f * Mathf.Deg2Rad);
                    }

                    distance.x = 0;
                    distance.z = 1;
                    targetBody = distance;
                    var barrelrotation = Quaternion.FromToRotation(Vector3.forward, targetBody);
                    // 緩やかに回転
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, barrelrotation,
                                                                 owner.barrelRotateSpeed * Time.deltaTime);
                }
            }


            // Normalized before y is dropped, so the horizontal step shrinks when the player is
            // higher or lower: at a 45 degree elevation the tank covers about 0.71 of speed per
            // second.
            Vector3 pdis = (owner.player.position - owner.transform.position)
               .normalized;
            owner.transform.position += new Vector3(pdis.x, 0, pdis.z) * Time.deltaTime * owner.speed;

            owner.AreaCheck();
            // Only a change to another state is passed on; PURSUIT stays as it is.
            if (owner.state == TankState.ESCAPE || owner.state == TankState.SHOT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
        }
    }

    private class StateShot : State<TankEnemy>
    {
        public StateShot(TankEnemy owner) : base(owner)
        {
        }

        public override void Enter()
        {
        }

        public override void Execute()
        {
            // While shooting only the head and barrel turn; the body keeps its heading.
            var target = owner.player.position - owner.head.position;
            target.y = 0;
            var rotation = Quaternion.FromToRotation(Vector3.forward, target);

            // 緩やかに回転
            owner.head.rotation = Quaternion.Lerp(owner.head.rotation, rotation, owner.headRotateSpeed * Time.deltaTime);

            //砲塔のプレイヤーに対する縦方向の角度を求め回転させる。
            var distance = owner.player.position - owner.barrel.position;
            //砲塔が敵と正面に向き合っているかの角度を求める。
            float barrelangleX = Vector3.Angle(owner.head.forward, new Vector3(distance.x, 0, distance.z));
            // Same pitch rule as in StatePursuit.
            if (barrelangleX < 45f)
            {
                //主砲が敵の方角に向いているのかの角度を求める
                float barrelangleY = Vector3.Angle(new Vector3(distance.x, 0, distance.z), distance);
                //up方向
                if (barrelangleY < 45f)
                {
                    //距離を三平方で求める。(プレイヤーの位置から一定の高度から見た距離)
                    float aimDis = Mathf.Sqrt(distance.sqrMagnitude - Mathf.Pow(distance.y, 2f));
                    distance.x = 0;
                    distance.z = aimDis;
                    target = distance;
                    var barrelrotation = Quaternion.FromToRotation(Vector3.forward, target);
                    // 緩やかに回転
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, barrelrotation,
                                                                 owner.barrelRotateSpeed * Time.deltaTime);
                }
                //upの回転限界
                else if (45f < barrelangleY && barrelangleY < 90f)
                {
                    if (distance.y > 0)
                    {
                        distance.y = Mathf.Tan(45f * Mathf.Deg2Rad);
                    }
                    else
                    {
                        distance.y = -Mathf.Tan(45f * Mathf.Deg2Rad);
                    }

                    distance.x = 0;
                    distance.z = 1;
                    target = distance;
                    var barrelrotation = Quaternion.FromToRotation(Vector3.forward, target);
                    // 緩やかに回転
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, barrelrotation,
                                                                 owner.barrelRotateSpeed * Time.deltaTime);
                }
            }


            // Started by name so Exit can stop it with StopCoroutine("SHOT").
            if (!owner.IsShot)
            {
                owner.StartCoroutine("SHOT");
            }

            owner.AreaCheck();
            if (owner.state == TankState.ESCAPE || owner.state == TankState.PURSUIT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
            // Leaving mid-wait cancels the pending launch and clears IsShot, so returning to SHOT
            // later starts a fresh three seconds.
            owner.IsShot = false;
            owner.StopCoroutine("SHOT");
        }
    }

    private class StateEscape : State<TankEnemy>
    {
        public StateEscape(TankEnemy owner) : base(owner)
        {
        }

        public override void Enter()
        {
        }

        public override void Execute()
        {
            // The body, head and barrel keep turning toward the player, so the tank retreats
            // facing its target.
            var targetBody = owner.player.position - owner.body.position;
            targetBody.y = 0;
            var bodyRotation = Quaternion.FromToRotation(Vector3.forward, targetBody);

            // 緩やかに回転
            owner.body.rotation = Quaternion.Lerp(owner.body.rotation, bodyRotation,
                                                  owner.bodyRotateSpeed * Time.deltaTime);

            var targetHead = owner.player.position - owner.head.position;
            targetHead.y = 0;
            var headRotation = Quaternion.FromToRotation(Vector3.forward, targetHead);

            // 緩やかに回転
            owner.head.rotation = Quaternion.Lerp(owner.head.rotation, headRotation,
                                                  owner.headRotateSpeed * Time.deltaTime);

            //砲塔のプレイヤーに対する縦方向の角度を求め回転させる。
            var distance = owner.player.position - owner.barrel.position;
            //砲塔が敵と正面に向き合っているかの角度を求める。
            float barrelangleX = Vector3.Angle(owner.head.forward, new Vector3(distance.x, 0, distance.z));
            // Same pitch rule as in StatePursuit, so the barrel keeps tracking the player while
            // retreating.
            if (barrelangleX < 45f)
            {
                //主砲が敵の方角に向いているのかの角度を求める
                float barrelangleY = Vector3.Angle(new Vector3(distance.x, 0, distance.z), distance);
                //up方向
                if (barrelangleY < 45f)
                {
                    //距離を三平方で求める。(プレイヤーの位置から一定の高度から見た距離)
                    float aimDis = Mathf.Sqrt(distance.sqrMagnitude - Mathf.Pow(distance.y, 2f));
                    distance.x = 0;
                    distance.z = aimDis;
                    targetBody = distance;
                    var barrelrotation = Quaternion.FromToRotation(Vector3.forward, targetBody);
                    // 緩やかに回転
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, barrelrotation,
                                                                 owner.barrelRotateSpeed * Time.deltaTime);
                }
                //upの回転限界
                else if (45f < barrelangleY && barrelangleY < 90f)
                {
                    if (distance.y > 0)
                    {
                        distance.y = Mathf.Tan(45f * Mathf.Deg2Rad);
                    }
                    else
                    {
                        distance.y = -Mathf.Tan(45f * Mathf.Deg2Rad);
                    }

                    distance.x = 0;
                    distance.z = 1;
                    targetBody = distance;
                    var barrelrotation = Quaternion.FromToRotation(Vector3.forward, targetBody);
                    // 緩やかに回転
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, barrelrotation,
                                                                 owner.barrelRotateSpeed * Time.deltaTime);
                }
            }


            Vector3 pdis = (owner.player.position - owner.transform.position)
               .normalized;
            // Subtracting the flattened direction moves the tank straight away from the player at
            // the same reduced horizontal speed as in pursuit.
            owner.transform.position -= new Vector3(pdis.x, 0, pdis.z) * Time.deltaTime * owner.speed;

            owner.AreaCheck();
            // ESCAPE ends once the squared distance reaches 16.
            if (owner.state == TankState.PURSUIT || owner.state == TankState.SHOT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
        }
    }
}
