/*
 * Controls an enemy tank that waits, pursues, shoots, escapes or is destroyed, depending on its
 * squared distance to the Player-tagged object and on its HP. Start calls Initialize, which finds
 * the parts and the muzzle, sets up the agent, and fills stateList in NavTank1State order before
 * creating the machine. The inherited Update then runs the current state's Execute. Each moving
 * Execute aims, steers, calls AreaCheck, and switches whenever the result differs from itself.
 * Bullets come from the TankManager in Manager and are placed at the muzzle. Destruction is
 * reported to an EnemyInsight component on the same object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The values index stateList: WAIT 0, PURSUIT 1, SHOT 2, ESCAPE 3, DSTROY 4, matching the add
/// order in Initialize.
/// </summary>
public enum NavTank1State
{
    WAIT,
    PURSUIT,
    SHOT,
    ESCAPE,
    DSTROY
}

public class NavTank1 : StatefulObjectBase<NavTank1, NavTank1State>
{
    /// <summary>
    /// This must be assigned from outside before the first shot, because SHOT takes each bullet
    /// from it with getTankBullet.
    /// </summary>
    public TankManager Manager;
    /// <summary>
    /// Initialize sets this to 1000, overwriting any value assigned in the Inspector. takeDamage
    /// lowers it from outside this class.
    /// </summary>
    public int HP;

    /// <summary>
    /// The attribute serializes only bodyRotateSpeed, so the head and barrel rates below stay at 4.
    /// bodyRotateSpeed also becomes the agent's angularSpeed.
    /// </summary>
    [SerializeField]
    private float bodyRotateSpeed = 3f;
    private float headRotateSpeed = 4f;
    private float barrelRotateSpeed = 4f;

    [SerializeField]
    private float speed;

    private Transform player;

    [SerializeField]
    private float escapeLevel;

    [SerializeField]
    private float shotLevel;

    /// <summary>
    /// This is the squared outer radius; at or beyond it the tank waits. With shotLevel 100 and
    /// pursuitLevel 400, it pursues between 10 and 20 units.
    /// </summary>
    [SerializeField]
    private float pursuitLevel;

    private bool IsShot;

    private Transform head;
    private Transform body;
    private Transform barrel;
    /// <summary>
    /// Bullets are placed at this child's position, but their direction is taken from the root.
    /// </summary>
    private Transform muzzle;

    private NavTank1State state;

    private NavMeshAgent navAgent;

    // Start is called before the first frame update
    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        player = GameObject.FindWithTag("Player").transform;
        HP = 1000;
        IsShot = false;

        head = transform.Find("Head");
        body = transform.Find("Body");
        barrel = transform.Find("Head/MainGun");
        muzzle = transform.Find("Head/MainGun/Muzzle");

        navAgent = GetComponent<NavMeshAgent>();
        navAgent.speed = speed;
        navAgent.angularSpeed = bodyRotateSpeed;

        stateList.Add(new StateWait(this));
        stateList.Add(new StatePursuit(this));
        stateList.Add(new StateShot(this));
        stateList.Add(new StateEscape(this));
        stateList.Add(new StateDestroy(this));

        stateMachine = new StateMachine<NavTank1>();

        // The tank starts in WAIT with the agent stopped. The first Execute runs AreaCheck and
        // moves to whichever band the player is in.
        state = NavTank1State.WAIT;
        ChangeState(state);
    }

    private void AreaCheck()
    {
        // There are four bands by squared distance d: below escapeLevel is ESCAPE, then SHOT up to
        // shotLevel, then PURSUIT up to pursuitLevel, and WAIT beyond that. Every d reaches one
        // branch even if the thresholds are out of order, because each else-if only tests what the
        // earlier branches left.
        float DistanceSquere = (transform.position - player.position).sqrMagnitude;

        if (DistanceSquere < escapeLevel)
        {
            state = NavTank1State.ESCAPE;
        }
        else if(escapeLevel <= DistanceSquere && DistanceSquere < shotLevel)
        {
            state = NavTank1State.SHOT;
        }
        else if (shotLevel <= DistanceSquere && DistanceSquere < pursuitLevel)
        {
            state = NavTank1State.PURSUIT;
        }
        else if (pursuitLevel <= DistanceSquere)
        {
            state = NavTank1State.WAIT;
        }

    }

    public void takeDamage(int damage)
    {
        HP -= damage;
        // The IsCurrentState check keeps further hits after HP goes negative from re-entering
        // DSTROY, so EnemyInsight.Destroyed and Destroy run once. For example, HP 5 hit by 10
        // gives -5 and switches; a second hit gives -15 and does nothing more.
        if(HP < 0 && !IsCurrentState(NavTank1State.DSTROY))
        {
            ChangeState(NavTank1State.DSTROY);
        }
    }

    /// <summary>
    /// StateShot starts and stops this coroutine by name. IsShot stays true through the 1 second
    /// wait, so only one shot is pending at a time.
    /// </summary>
    private IEnumerator SHOT()
    {
        IsShot = true;

        yield return new WaitForSeconds(1f);

        Vector3 shotDirection = (player.position - transform.position).normalized;

        // The bullet object comes from Manager and is activated and moved to the muzzle for each
        // shot; this class neither creates nor destroys it.
        GameObject obj = Manager.getTankBullet();
        obj.SetActive(true);
        obj.transform.position = muzzle.transform.position;
        obj.transform.LookAt(player);
        obj.transform.Rotate(90, 0, 0);
        // The impulse of 10 acts along the root-to-player direction, while LookAt above orients
        // the bullet from the muzzle, so the two directions can differ slightly.
        obj.GetComponent<Rigidbody>().AddForce(shotDirection * 10f, ForceMode.Impulse);

        IsShot = false;

    }

    /// <summary>
    /// This is the idle state for a player beyond pursuitLevel: the agent is halted, nothing is
    /// aimed, and only the distance is checked.
    /// </summary>
    class StateWait : State<NavTank1>
    {
        public StateWait(NavTank1 owner) : base(owner)
        {
        }

        public override void Enter()
        {
            owner.navAgent.isStopped = true;
        }

        public override void Execute()
        {

            owner.AreaCheck();

            // Any other band leaves WAIT at once. Exit restarts the agent before the next state's
            // Enter runs.
            if (owner.state != NavTank1State.WAIT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
            owner.navAgent.isStopped = false;
        }
    }

    /// <summary>
    /// Chases the player on the NavMesh while aiming, until the distance leaves the pursuit band.
    /// </summary>
    class StatePursuit : State<NavTank1>
    {

        public StatePursuit(NavTank1 owner) : base(owner)
        {
        }

        public override void Enter()
        {
        }

        public override void Execute()
        {
            //各部位の向き計算

            //車体の回転
            Vector3 dist_Difference = owner.player.position - owner.body.position;
            // Flattening the offset to the ground plane gives a yaw-only target. The Lerp factor 3
            // × deltaTime closes about 5% of the gap per frame at 60 fps.
            dist_Difference.y = 0;
            Quaternion look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
            owner.body.rotation = Quaternion.Lerp(owner.body.rotation, look_Rotation, owner.bodyRotateSpeed * Time.deltaTime);

            //砲塔の回転
            dist_Difference = owner.player.position - owner.head.position;
            dist_Difference.y = 0;
            look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
            owner.head.rotation = Quaternion.Lerp(owner.head.rotation, look_Rotation, owner.headRotateSpeed * Time.deltaTime);

            //砲身の回転
            dist_Difference = owner.player.position - owner.barrel.position;
            // The barrel pitch is only updated once the turret faces within 45 degrees of the
            // player horizontally.
            float barrelHeadAngle = Vector3.Angle(owner.head.forward, new Vector3(dist_Difference.x, 0, dist_Difference.z));

            if (barrelHeadAngle < 45f)
            {
                float barrelPlayerAngle = Vector3.Angle(new Vector3(dist_Difference.x, 0, dist_Difference.z), dist_Difference);

                if (barrelPlayerAngle < 45f)
                {
                    // This is the horizontal length of the offset. With x set to 0 and this value
                    // as z, the local aim keeps the player's real elevation; for example, an
                    // offset of (3, 4, 4) becomes (0, 4, 5).
                    float newZ = Mathf.Sqrt(dist_Difference.sqrMagnitude - Mathf.Pow(dist_Difference.y, 2f));

                    dist_Difference.x = 0;
                    dist_Difference.z = newZ;

                    look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, look_Rotation, owner.barrelRotateSpeed * Time.deltaTime);

                }
                else if (45f < barrelPlayerAngle && barrelPlayerAngle < 90f)
                {
                    // An elevation between 45 and 90 degrees is capped at ±45 by aiming at (0, ±1,
                    // 1), since tan(π/4) is 1.
                    if (dist_Difference.y > 0)
                    {
                        dist_Difference.y = Mathf.Tan(Mathf.PI / 4f);
                    }
                    else
                    {
                        dist_Difference.y = -Mathf.Tan(Mathf.PI / 4f);
                    }

                    dist_Difference.x = 0;
                    dist_Difference.z = 1;

                    look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, look_Rotation, owner.barrelRotateSpeed * Time.deltaTime);
                }
            }

            //迷路探知ナビ
            if (!owner.navAgent.pathPending)
            {
                // The tank waits for any pending path computation before retargeting the player's
                // current position.
                owner.navAgent.SetDestination(owner.player.position);
            }

            owner.AreaCheck();

            // Any change of band switches state, while staying in the same band avoids rerunning
            // Enter and Exit.
            if (owner.state != NavTank1State.PURSUIT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
        }
    }

    /// <summary>
    /// Holds position and fires at the player while the player is in the shot band.
    /// </summary>
    class StateShot : State<NavTank1>
    {
        public StateShot(NavTank1 owner) : base(owner)
        {
        }

        public override void Enter()
        {
            // The agent is halted here and resumed in Exit, whichever state follows.
            owner.navAgent.isStopped = true;
        }

        public override void Execute()
        {
            //各部位の向き計算

            //車体の回転
            Vector3 dist_Difference = owner.player.position - owner.body.position;
            dist_Difference.y = 0;
            Quaternion look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
            owner.body.rotation = Quaternion.Lerp(owner.body.rotation, look_Rotation, owner.bodyRotateSpeed * Time.deltaTime);

            //砲塔の回転
            dist_Difference = owner.player.position - owner.head.position;
            dist_Difference.y = 0;
            look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
            owner.head.rotation = Quaternion.Lerp(owner.head.rotation, look_Rotation, owner.headRotateSpeed * Time.deltaTime);

            //砲身の回転
            dist_Difference = owner.player.position - owner.barrel.position;
            float barrelHeadAngle = Vector3.Angle(owner.head.forward, new Vector3(dist_Difference.x, 0, dist_Difference.z));

            if (barrelHeadAngle < 45f)
            {
                float barrelPlayerAngle = Vector3.Angle(new Vector3(dist_Difference.x, 0, dist_Difference.z), dist_Difference);

                if (barrelPlayerAngle < 45f)
                {
                    float newZ = Mathf.Sqrt(dist_Difference.sqrMagnitude - Mathf.Pow(dist_Difference.y, 2f));

                    dist_Difference.x = 0;
                    dist_Difference.z = newZ;

                    look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, look_Rotation, owner.barrelRotateSpeed * Time.deltaTime);

                }
                else if (45f < barrelPlayerAngle && barrelPlayerAngle < 90f)
                {
                    if (dist_Difference.y > 0)
                    {
                        dist_Difference.y = Mathf.Tan(Mathf.PI / 4f);
                    }
                    else
                    {
                        dist_Difference.y = -Mathf.Tan(Mathf.PI / 4f);
                    }

                    dist_Difference.x = 0;
                    dist_Difference.z = 1;

                    look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, look_Rotation, owner.barrelRotateSpeed * Time.deltaTime);
                }
            }

            //射撃
            if (!owner.IsShot)
            {
                // The coroutine sets IsShot before its first yield, so from the next frame this
                // check blocks a second start.
                owner.StartCoroutine(nameof(SHOT));
            }

            owner.AreaCheck();

            if (owner.state != NavTank1State.SHOT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
            owner.navAgent.isStopped = false;
            // A coroutine stopped during its wait never resets IsShot, so it is cleared here to
            // let the next SHOT state fire.
            owner.IsShot = false;
            owner.StopCoroutine(nameof(SHOT));
        }
    }

    /// <summary>
    /// Retreats to a point mirrored through the tank, away from the player, while still aiming at
    /// the player.
    /// </summary>
    class StateEscape : State<NavTank1>
    {
        public StateEscape(NavTank1 owner) : base(owner)
        {
        }

        public override void Enter()
        {
            // The agent stops rotating the root transform for the rest of this state, and Exit
            // turns it back on.
            owner.navAgent.updateRotation = false;
        }

        public override void Execute()
        {
            //各部位の向き計算

            //車体の回転
            Vector3 dist_Difference = owner.player.position - owner.body.position;
            dist_Difference.y = 0;
            Quaternion look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
            owner.body.rotation = Quaternion.Lerp(owner.body.rotation, look_Rotation, owner.bodyRotateSpeed * Time.deltaTime);

            //砲塔の回転
            dist_Difference = owner.player.position - owner.head.position;
            dist_Difference.y = 0;
            look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
            owner.head.rotation = Quaternion.Lerp(owner.head.rotation, look_Rotation, owner.headRotateSpeed * Time.deltaTime);

            //砲身の回転
            dist_Difference = owner.player.position - owner.barrel.position;
            float barrelHeadAngle = Vector3.Angle(owner.head.forward, new Vector3(dist_Difference.x, 0, dist_Difference.z));

            if (barrelHeadAngle < 45f)
            {
                float barrelPlayerAngle = Vector3.Angle(new Vector3(dist_Difference.x, 0, dist_Difference.z), dist_Difference);

                if (barrelPlayerAngle < 45f)
                {
                    float newZ = Mathf.Sqrt(dist_Difference.sqrMagnitude - Mathf.Pow(dist_Difference.y, 2f));

                    dist_Difference.x = 0;
                    dist_Difference.z = newZ;

                    look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, look_Rotation, owner.barrelRotateSpeed * Time.deltaTime);

                }
                else if (45f < barrelPlayerAngle && barrelPlayerAngle < 90f)
                {
                    if (dist_Difference.y > 0)
                    {
                        dist_Difference.y = Mathf.Tan(Mathf.PI / 4f);
                    }
                    else
                    {
                        dist_Difference.y = -Mathf.Tan(Mathf.PI / 4f);
                    }

                    dist_Difference.x = 0;
                    dist_Difference.z = 1;

                    look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, look_Rotation, owner.barrelRotateSpeed * Time.deltaTime);
                }
            }

            //迷路探知ナビ
            dist_Difference = owner.transform.position * 2 - owner.player.position;
            // With the tank at (2,0,2) and the player at (5,0,6), 2 × position − player gives (−1,
            // y, −2), 5 units beyond the tank directly away from the player. The height is copied
            // from the player.
            dist_Difference.y = owner.player.position.y;
            if (!owner.navAgent.pathPending)
            {
                owner.navAgent.SetDestination(dist_Difference);
            }

            owner.AreaCheck();

            if (owner.state != NavTank1State.ESCAPE)
            {
                owner.ChangeState(owner.state);
            }

        }

        public override void Exit()
        {
            owner.navAgent.updateRotation = true;
        }
    }

    /// <summary>
    /// Everything happens in Enter, which takeDamage reaches only once because of its
    /// IsCurrentState guard.
    /// </summary>
    class StateDestroy : State<NavTank1>
    {
        public StateDestroy(NavTank1 owner) : base(owner)
        {
        }

        public override void Enter()
        {
            // GetComponent needs an EnemyInsight on this same object, or the call throws before
            // Destroy is reached.
            owner.GetComponent<EnemyInsight>().Destroyed();
            Destroy(owner.gameObject);
        }

        public override void Execute()
        {
            //ここ空にしないと毎フレーム呼ばれるんだわ
        }

        public override void Exit()
        {
        }
    }
}
