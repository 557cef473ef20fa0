/*
 * Drives an enemy tank through pursuit, shooting and escape based on the squared distance to the
 * object tagged Player, plus a destroy state for when HP drops below zero. Start calls Initialize,
 * which finds the player and the child parts, configures the NavMeshAgent, and fills stateList in
 * enum order before creating the state machine. Each frame the inherited Update runs the current
 * state's Execute. Every moving state turns Body and Head toward the player, pitches MainGun,
 * steers the agent, and then calls AreaCheck. AreaCheck writes the shared state field, which
 * Execute reads to decide whether to switch. Firing runs as the SHOT coroutine, gated by IsShot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The values double as indexes into stateList, so their order must match the order in which
/// Initialize adds the states: PURSUIT 0, SHOT 1, ESCAPE 2, DSTROY 3.
/// </summary>
public enum NavTankState
{
    PURSUIT,
    SHOT,
    ESCAPE,
    DSTROY
}

public class NavTank : StatefulObjectBase<NavTank, NavTankState>
{
    /// <summary>
    /// Initialize sets this to 100 and takeDamage lowers it. Only a value below zero leads to
    /// DSTROY, so a tank at exactly 0 keeps running.
    /// </summary>
    private int HP;

    /// <summary>
    /// This value is the Lerp factor for Body each frame and is also copied to the agent's
    /// angularSpeed in Initialize. The other two rates are Lerp factors for Head and MainGun.
    /// </summary>
    private float bodyRotateSpeed = 3f;
    private float headRotateSpeed = 4f;
    private float barrelRotateSpeed = 4f;

    /// <summary>
    /// Initialize copies this once into navAgent.speed, so changing the field afterwards does not
    /// reach the agent.
    /// </summary>
    [SerializeField]
    private float speed;

    private Transform player;
    private GameObject missile;

    /// <summary>
    /// AreaCheck compares this against a squared distance, so it is a squared radius: 25 means the
    /// tank escapes while the player is closer than 5 units.
    /// </summary>
    [SerializeField]
    private float escapeLevel;

    /// <summary>
    /// This is also a squared radius. Distances from escapeLevel up to this bound give SHOT, and
    /// anything at or beyond it gives PURSUIT.
    /// </summary>
    [SerializeField]
    private float shotLevel;

    /// <summary>
    /// This is true from the moment a SHOT coroutine starts until its missile is launched, which
    /// keeps StateShot from starting another coroutine while one is waiting. StateShot.Exit clears
    /// it.
    /// </summary>
    private bool IsShot;

    private Transform head;
    private Transform body;
    private Transform barrel;

    /// <summary>
    /// This holds the target state, written by Initialize and AreaCheck. Each Execute compares it
    /// with its own state and calls ChangeState only on a real change, because
    /// StateMachine.ChangeState would otherwise rerun Exit and Enter every frame.
    /// </summary>
    private NavTankState state;

    private NavMeshAgent navAgent;

    // Start is called before the first frame update
    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        // An object tagged Player must exist when Start runs; otherwise FindWithTag returns null
        // and reading .transform throws.
        player = GameObject.FindWithTag("Player").transform;
        HP = 100;
        IsShot = false;

        missile = Resources.Load<GameObject>("Prefabs/TankMissile");

        // The paths are relative to this object, so the prefab needs children named Head and Body,
        // and a MainGun under Head.
        head = transform.Find("Head");
        body = transform.Find("Body");
        barrel = transform.Find("Head/MainGun");

        navAgent = GetComponent<NavMeshAgent>();
        navAgent.speed = speed;
        navAgent.angularSpeed = bodyRotateSpeed;

        // ChangeState indexes by this add order, so it must follow NavTankState; a swapped pair
        // would run the wrong state for an enum value.
        stateList.Add(new StatePursuit(this));
        stateList.Add(new StateShot(this));
        stateList.Add(new StateEscape(this));
        stateList.Add(new StateDestroy(this));

        // The machine is created only after the list is filled. Until then, the base ChangeState
        // and Update return without doing anything.
        stateMachine = new StateMachine<NavTank>();

        state = NavTankState.PURSUIT;
        ChangeState(state);
    }

    private void AreaCheck()
    {
        // Using the squared distance avoids a square root. For example, a player 3 units along x
        // and 4 along z gives 25, which with escapeLevel 25 is not below the threshold and so
        // falls into the SHOT band if shotLevel is above 25.
        float DistanceSquere = (transform.position - player.position).sqrMagnitude;

        // The three branches cover every distance, so state is always overwritten, and none of
        // them yields DSTROY.
        if(DistanceSquere < escapeLevel)
        {
            state = NavTankState.ESCAPE;
        }
        else if(escapeLevel <= DistanceSquere && DistanceSquere < shotLevel)
        {
            state = NavTankState.SHOT;
        }
        else if(shotLevel <= DistanceSquere)
        {
            state = NavTankState.PURSUIT;
        }
    }

    private void takeDamage(int damage)
    {
        // For example, a hit of 30 from HP 20 leaves -10, which is below zero and switches to
        // DSTROY. StateDestroy then removes the object on the next Update.
        HP -= damage;
        if(HP < 0)
        {
            ChangeState(NavTankState.DSTROY);
        }
    }

    /// <summary>
    /// The coroutine is started by name so that StopCoroutine with the same name in StateShot.Exit
    /// can cancel it during the 3 second wait, before any missile exists.
    /// </summary>
    private IEnumerator SHOT()
    {
        IsShot = true;

        yield return new WaitForSeconds(3f);

        // The direction is taken after the wait, from the tank's root, so it points at where the
        // player is at launch time.
        Vector3 shotDirection = (player.position - transform.position).normalized;

        // The missile spawns one unit from the root toward the player. It is then turned to face
        // the player and given a further 90 degree turn about its own x axis.
        GameObject obj = Instantiate(missile, transform.position + shotDirection, Quaternion.identity);
        obj.transform.LookAt(player);
        obj.transform.Rotate(90, 0, 0);
        // An impulse applies 100 units of momentum at once, so the launch speed depends on the
        // missile Rigidbody's mass.
        obj.GetComponent<Rigidbody>().AddForce(shotDirection * 100f, ForceMode.Impulse);

        IsShot = false;

    }

    /// <summary>
    /// Chases the player's current position on the NavMesh while aiming, until AreaCheck asks for
    /// SHOT or ESCAPE.
    /// </summary>
    class StatePursuit : State<NavTank>
    {

        public StatePursuit(NavTank owner) : base(owner)
        {
        }

        public override void Enter()
        {
            // owner.state already holds the new state here, because every caller sets it before
            // calling ChangeState.
            Debug.Log(owner.state);
        }

        public override void Execute()
        {
            //各部位の向き計算

            //車体の回転
            Vector3 dist_Difference = owner.player.position - owner.body.position;
            // Zeroing y keeps the rotation to yaw only, so Body turns about the vertical axis and
            // never tilts toward a higher or lower player.
            dist_Difference.y = 0;
            Quaternion look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
            // Lerp moves by a fraction of the remaining angle equal to bodyRotateSpeed × deltaTime
            // each frame. At 60 fps that is 3 × 0.0167 ≈ 0.05, so the body closes about 5% of the
            // gap per frame and slows as it nears the target.
            owner.body.rotation = Quaternion.Lerp(owner.body.rotation, look_Rotation, owner.bodyRotateSpeed * Time.deltaTime);

            //砲塔の回転
            dist_Difference = owner.player.position - owner.head.position;
            dist_Difference.y = 0;
            look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
            owner.head.rotation = Quaternion.Lerp(owner.head.rotation, look_Rotation, owner.headRotateSpeed * Time.deltaTime);

            //砲身の回転
            dist_Difference = owner.player.position - owner.barrel.position;
            // This is the horizontal angle between the turret's facing and the player. The barrel
            // only pitches once the turret is within 45 degrees; otherwise its pitch is left as it
            // was.
            float barrelHeadAngle = Vector3.Angle(owner.head.forward, new Vector3(dist_Difference.x, 0, dist_Difference.z));

            if (barrelHeadAngle < 45f)
            {
                // This is the angle between the offset and its flat projection, which is the
                // player's elevation above or below the barrel, always between 0 and 90 degrees.
                float barrelPlayerAngle = Vector3.Angle(new Vector3(dist_Difference.x, 0, dist_Difference.z), dist_Difference);

                if (barrelPlayerAngle < 45f)
                {
                    // newZ is the horizontal length of the offset. For (3, 4, 4), the squared
                    // length 41 minus 16 gives 25, so newZ is 5 and the local aim (0, 4, 5)
                    // pitches about 38.7 degrees.
                    float newZ = Mathf.Sqrt(dist_Difference.sqrMagnitude - Mathf.Pow(dist_Difference.y, 2f));

                    dist_Difference.x = 0;
                    dist_Difference.z = newZ;

                    // The aim is built in local space with x zeroed, so only the pitch is set and
                    // the heading comes from the parent Head.
                    look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, look_Rotation, owner.barrelRotateSpeed * Time.deltaTime);

                }
                else if (45f < barrelPlayerAngle && barrelPlayerAngle < 90f)
                {
                    // Elevations between 45 and 90 degrees are clamped: tan(π/4) is 1, so the aim
                    // (0, ±1, 1) holds the barrel at exactly 45 degrees up or down. An angle of
                    // exactly 45 matches neither branch and leaves the barrel unchanged.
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
                // A new destination is requested only when no path computation is pending, so the
                // target follows the moving player without replacing a path that is still being
                // built.
                owner.navAgent.SetDestination(owner.player.position);
            }

            // This runs after the movement and aiming of this frame; a switch calls the new
            // state's Enter immediately, and its Execute starts on the next frame.
            owner.AreaCheck();

            if(owner.state == NavTankState.ESCAPE || owner.state == NavTankState.SHOT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
        }
    }

    /// <summary>
    /// Stands still and fires at the player while the squared distance lies in the shot band.
    /// </summary>
    class StateShot : State<NavTank>
    {
        public StateShot(NavTank owner) : base(owner)
        {
        }

        public override void Enter()
        {
            Debug.Log(owner.state);
            // The agent is halted for the whole state and Exit resumes it, so every way out of
            // SHOT restores movement.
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
                    if(dist_Difference.y > 0)
                    {
                        dist_Difference.y = Mathf.Tan(Mathf.PI/4f);
                    } else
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
                // The coroutine sets IsShot before its first yield, and that part runs inside
                // StartCoroutine, so the next frame's check already sees it.
                owner.StartCoroutine(nameof(SHOT));
            }

            owner.AreaCheck();

            if(owner.state == NavTankState.ESCAPE || owner.state == NavTankState.PURSUIT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
            owner.navAgent.isStopped = false;
            // Clearing IsShot and stopping the coroutine go together. A coroutine stopped during
            // its wait never reaches IsShot = false, so without this line the next SHOT state
            // could never fire.
            owner.IsShot = false;
            owner.StopCoroutine(nameof(SHOT));
        }
    }

    /// <summary>
    /// Backs away from the player while still turning the body, turret and barrel toward them.
    /// </summary>
    class StateEscape : State<NavTank>
    {
        public StateEscape(NavTank owner) : base(owner)
        {
        }

        public override void Enter()
        {
            Debug.Log(owner.state);
            // The agent stops rotating the root transform while the tank retreats, and Exit
            // switches this back on.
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
            // The destination is the tank's position mirrored away from the player, position +
            // (position − player). With the tank at (0,0,0) and the player at (3,0,4), this gives
            // (−3, y, −4), 5 units on the far side. The height is copied from the player.
            dist_Difference.y = owner.player.position.y;
            if (!owner.navAgent.pathPending)
            {
                owner.navAgent.SetDestination(dist_Difference);
            }

            owner.AreaCheck();

            if (owner.state == NavTankState.PURSUIT || owner.state == NavTankState.SHOT)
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
    /// Enter does nothing, so the tank is removed on the first Update after DSTROY is entered.
    /// </summary>
    class StateDestroy : State<NavTank>
    {
        public StateDestroy(NavTank owner) : base(owner)
        {
        }

        public override void Enter()
        {

        }

        public override void Execute()
        {
            // Runs every frame while in this state, and removes the whole tank object.
            Destroy(owner.gameObject);
        }

        public override void Exit()
        {
        }
    }
}
