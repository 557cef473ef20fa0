/*
 * Runs a stationary turret that swings its head toward the Player-tagged object and fires missiles
 * while the squared distance is at most 64, which is within 8 units. Start calls Initialize, which
 * loads the missile prefab, finds Head and MainGun, adds the two states in TurretState order, and
 * then creates the machine. The inherited Update runs the current state's Execute. StateWait only
 * turns the head, while StateShot also pitches the barrel and keeps one SHOT coroutine going,
 * which waits 3 seconds before each missile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SHOT is 0 and WAIT is 1, which are the indexes of StateShot and StateWait in stateList.
/// </summary>
public enum TurretState
{
    SHOT,
    WAIT
}

public class TurretEnemy : StatefulObjectBase<TurretEnemy, TurretState>
{
    private int HP;

    private Transform player;
    private GameObject missile;

    private float headRotateSpeed = 4f;
    private float barrelRotateSpeed = 4f;

    private bool IsShot;

    private Transform head;
    private Transform barrel;

    /// <summary>
    /// This is a squared radius: 64 means a player within 8 units, boundary included, is fired on.
    /// </summary>
    private float shotLevel = 64f;

    private TurretState state;

    // Start is called before the first frame update
    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        player = GameObject.FindWithTag("Player").transform;
        HP = 100;
        IsShot = false;

        missile = Resources.Load<GameObject>("Prefabs/TankMissile");

        head = transform.Find("Head");
        barrel = transform.Find("Head/MainGun");

        stateList.Add(new StateShot(this));
        stateList.Add(new StateWait(this));

        stateMachine = new StateMachine<TurretEnemy>();

        // The turret starts in WAIT, and the first Execute switches to SHOT if the player is
        // already in range.
        state = TurretState.WAIT;
        ChangeState(state);
    }

    private void AreaCheck()
    {
        float DistanceSquere = (transform.position - player.position).sqrMagnitude;

        // Because this uses >=, a squared distance of exactly 64 counts as in range, and every
        // value lands in one of the two branches.
        if(shotLevel >= DistanceSquere)
        {
            state = TurretState.SHOT;
        }
        else
        {
            state = TurretState.WAIT;
        }
    }

    /// <summary>
    /// Started by name, so that StopCoroutine(nameof(SHOT)) in StateShot.Exit can cancel it. IsShot
    /// stays true for the whole 3 second wait, which keeps Execute from starting a second copy
    /// every frame.
    /// </summary>
    private IEnumerator SHOT()
    {
        IsShot = true;

        yield return new WaitForSeconds(3f);

        Vector3 shotDirection = (player.position - transform.position).normalized;

        // The missile appears one unit from the turret's root toward the player. It is turned to
        // face the player and then a further 90 degrees about its own x axis.
        GameObject obj = Instantiate(missile, transform.position + shotDirection, Quaternion.identity);
        obj.transform.LookAt(player);
        obj.transform.Rotate(90, 0, 0);
        // With no ForceMode given, Unity uses ForceMode.Force, so 100 acts as a force over one
        // physics step. With the default 0.02 s step that is 2 units of momentum, far less than an
        // impulse of 100.
        obj.GetComponent<Rigidbody>().AddForce(shotDirection * 100f);

        IsShot = false;

    }

    /// <summary>
    /// Aims the head and barrel every frame and keeps the SHOT coroutine going until the player
    /// leaves the range.
    /// </summary>
    class StateShot : State<TurretEnemy>
    {
        public StateShot(TurretEnemy owner) : base(owner)
        {
        }

        public override void Enter()
        {
        }

        public override void Execute()
        {
            //各部位の向き計算

            //砲塔の回転
            Vector3 dist_Difference = owner.player.position - owner.head.position;
            dist_Difference.y = 0;
            Quaternion look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
            owner.head.rotation = Quaternion.Lerp(owner.head.rotation, look_Rotation, owner.headRotateSpeed * Time.deltaTime);

            //砲身の回転
            dist_Difference = owner.player.position - owner.barrel.position;
            // The barrel pitch follows only when the head faces within 45 degrees of the player
            // horizontally.
            float barrelHeadAngle = Vector3.Angle(owner.head.forward, new Vector3(dist_Difference.x, 0, dist_Difference.z));

            if (barrelHeadAngle < 45f)
            {
                float barrelPlayerAngle = Vector3.Angle(new Vector3(dist_Difference.x, 0, dist_Difference.z), dist_Difference);

                if (barrelPlayerAngle < 45f)
                {
                    // newZ is the horizontal length of the offset, so the local aim (0, dy, newZ)
                    // gives the true elevation. For example, an offset of (0, 6, 8) stays (0, 6,
                    // 8), about 36.9 degrees up.
                    float newZ = Mathf.Sqrt(dist_Difference.sqrMagnitude - Mathf.Pow(dist_Difference.y, 2f));

                    dist_Difference.x = 0;
                    dist_Difference.z = newZ;

                    look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
                    owner.barrel.localRotation = Quaternion.Lerp(owner.barrel.localRotation, look_Rotation, owner.barrelRotateSpeed * Time.deltaTime);

                }
                else if (45f < barrelPlayerAngle && barrelPlayerAngle < 90f)
                {
                    // Elevations between 45 and 90 degrees are held at ±45 because tan(π/4) is 1,
                    // and an elevation of exactly 45 changes nothing.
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

            if (!owner.IsShot)
            {
                owner.StartCoroutine(nameof(SHOT));
            }

            owner.AreaCheck();

            if (owner.state == TurretState.WAIT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
            // A coroutine stopped mid-wait skips its own IsShot = false, so the flag is reset
            // here; otherwise the turret could not fire again after re-entering SHOT.
            owner.IsShot = false;
            owner.StopCoroutine(nameof(SHOT));
        }
    }

    /// <summary>
    /// Out of range the turret only swings its head; the barrel keeps its last pitch and nothing is
    /// fired.
    /// </summary>
    class StateWait : State<TurretEnemy>
    {
        public StateWait(TurretEnemy owner) : base(owner)
        {
        }

        public override void Enter()
        {
        }

        public override void Execute()
        {
            //各部位の向き計算

            //砲塔の回転
            Vector3 dist_Difference = owner.player.position - owner.head.position;
            dist_Difference.y = 0;
            Quaternion look_Rotation = Quaternion.FromToRotation(Vector3.forward, dist_Difference);
            owner.head.rotation = Quaternion.Lerp(owner.head.rotation, look_Rotation, owner.headRotateSpeed * Time.deltaTime);

            owner.AreaCheck();

            if(owner.state == TurretState.SHOT)
            {
                owner.ChangeState(owner.state);
            }
        }

        public override void Exit()
        {
        }
    }
}
