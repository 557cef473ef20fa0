/*
 * Aims a boss turret at the Player and fires it in timed bursts, either as pooled physical bullets
 * or, for WeaponId 2, as an instant raycast paired with a RallGun effect. Starter must run first:
 * it stores the BossWeaponData, enables whichever yaw and pitch pivots are assigned, fills the
 * pool and loads the magazine. Each frame Update turns the pivots toward the player within speed
 * and angle limits, then fires when the cooldown has run out and _shot is set. Fire counts down
 * Mag and either sets the cooldown or starts Reload, which blocks firing until the magazine
 * refills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossGun : MonoBehaviour
{

    //Transform
    [SerializeField]
    Transform FireAnchor;
    [SerializeField]
    Transform sideSpin;
    [SerializeField]
    Transform upSpin;

    [SerializeField]
    GameObject Bullet;

    [SerializeField]
    float SideMin;
    [SerializeField]
    float SideMax;
    [SerializeField]
    float UpMin;
    [SerializeField]
    float UpMax;

    public GameObject Player;

    Vector3 PlayerPos;

    public List<GameObject> Bulletpool;

    BossWeaponData Weapondata;

    /// <summary>
    /// Seconds left before the next shot; Fire sets it and Update counts it down.
    /// </summary>
    float cooltime;

    /// <summary>
    /// Yaw and pitch offsets in degrees accumulated from the starting pose, kept within
    /// SideMin..SideMax and UpMin..UpMax.
    /// </summary>
    float sideAngle;
    float upAngle;

    int Mag;

    bool fireable;

    /// <summary>
    /// Yaw turn speed in degrees per second: 20 for WeaponId 2, otherwise 60.
    /// </summary>
    int Spin;

    bool _hol;
    bool _ver;

    public bool _shot;

    [SerializeField]
    int WeaponId;

    [SerializeField]
    RallGun Rall;
    // Start is called before the first frame update
    void Start()
    {
        if(WeaponId != 2)
        {
            Spin = 60;
        }
        else
        {
            Spin = 20;
        }
    }

    public void Starter(BossWeaponData _data)
    {
        Weapondata = _data;
        if(sideSpin != null)
        {
            _hol = true;
        }
        if(upSpin != null)
        {
            _ver = true;
        }

        PlayerPos = Player.transform.position;

        
        if (WeaponId != 2)
        {
                // One inactive bullet per magazine round; WeaponId 2 builds no pool because it
                // fires by raycast.
                for (int i = 0; i < Weapondata.Magagine; i++)
            {
                CreateBullet();
            }
        }

        Mag = Weapondata.Magagine;

            fireable = true;

        _shot = false;

        // WeaponId 2 takes its first shot as soon as it is started, without waiting for _shot.
        if (WeaponId == 2)
        {
            Fire();
        }
    }

    void CreateBullet()
    {
        GameObject obj = Instantiate(Bullet, FireAnchor.position,FireAnchor.rotation);
        Bulletpool.Add(obj);
        if (WeaponId == 1)
        {
            obj.GetComponent<TankBullet>().Damage = 2;
        }
        else
        {
            obj.GetComponent<TankBullet>().Damage = 14;
        }
        // Pooled bullets stay hidden until Fire activates one.
        obj.SetActive(false);
    }

    void SideRot(Vector3 Vec)
    {
        Vector3 dir = Vec - sideSpin.transform.position;

        // Only the horizontal part of the offset matters for yaw, so it is flattened onto the
        // pivot's up plane before the signed angle is measured.
        dir = Vector3.ProjectOnPlane(dir, sideSpin.up);
        float angle = Vector3.SignedAngle(sideSpin.forward, dir, sideSpin.up);

        // Limits the step to Spin degrees per second; with Spin 60 and a 0.02 s frame the turn is
        // at most 1.2 degrees.
        angle = Mathf.Clamp(angle, -Time.deltaTime * Spin, Time.deltaTime * Spin);

        // A step that would cross a limit shrinks to exactly the remaining distance; sideAngle
        // -28, SideMin -30 and angle -5 give a step of -2 and sideAngle -30.
        if(angle + sideAngle <= SideMin)
        {
            angle = SideMin - sideAngle;
            sideAngle = SideMin;
        }
        else if(angle + sideAngle >= SideMax)
        {
            angle = SideMax - sideAngle;
            sideAngle = SideMax;
        }
        else
        {
            sideAngle += angle;
        }

        // Yaw turns about world Y, while pitch below turns about the pivot's own X axis.
        sideSpin.Rotate(new Vector3(0, angle, 0), Space.World);
    }

    void upRot(Vector3 Vec)
    {
        Vector3 dir = Vec - upSpin.transform.position;

        dir = Vector3.ProjectOnPlane(dir, upSpin.right);
        float angle = Vector3.SignedAngle(upSpin.forward, dir, upSpin.right);

        // Pitch speed is fixed at 60 degrees per second regardless of Spin.
        angle = Mathf.Clamp(angle, -Time.deltaTime * 60, Time.deltaTime * 60);

        if (angle + upAngle <= UpMin)
        {
            angle = UpMin - upAngle;
            upAngle = UpMin;
        }
        else if (angle + upAngle >= UpMax)
        {
            angle = UpMax - upAngle;
            upAngle = UpMax;
        }
        else
        {
            upAngle += angle;
        }

        upSpin.Rotate(new Vector3(angle, 0, 0), Space.Self);

    }

    /// <summary>
    /// Returns the smaller of two values while ignoring negatives, or 0 when both are negative;
    /// PlusMin(-1, 3) is 3 and PlusMin(2, 5) is 2.
    /// </summary>
    public float PlusMin(float a,float b)
    {
        if(a < 0 && b < 0)
        {
            return 0;
        }
        else if(a < 0)
        {
            return b;
        }
        else if(b < 0)
        {
            return a;
        }
        else if(a < b)
        {
            return a;
        }
        else
        {
            return b;
        }
    }

    // Update is called once per frame
    void Update()
    {
        //ここプレイヤー
        Vector3 vec = Player.transform.position;

        if (_hol)
        {
            SideRot(vec);
        }
        if(_ver)
        {
            upRot(vec);
        }
        PlayerPos = Player.transform.position;

        // Firing is held off during Reload and until Starter has run.
        if (fireable)
        {
            if (cooltime > 0)
            {
                cooltime -= Time.deltaTime;
            }
            else
            {
                if (_shot)
                {
                    Fire();
                }
            }
        }
    }

    public void Fire()
    {
        if (WeaponId!=2)
        {
            GameObject Shot = null;
            // Takes the first inactive bullet; a bullet becomes reusable once it is deactivated
            // again.
            foreach (var obj in Bulletpool)
            {
                if (!obj.activeSelf)
                {
                    Shot = obj;
                    break;
                }
            }
            Shot.transform.position = FireAnchor.position;
            Shot.transform.rotation = FireAnchor.rotation;
            Shot.SetActive(true);
            Shot.GetComponent<TankBullet>().Init();
            // Speed is scaled by 10, so Speed 5 launches the bullet at 50 units per second along
            // the muzzle.
            Shot.GetComponent<Rigidbody>().velocity = FireAnchor.forward * Weapondata.Speed * 10;
        }
        else
        {
            Rall.RallFire();

            // Every collider along the 1000-unit ray is reported, so the beam passes through
            // obstacles; player-tagged ones take 120 damage each.
            RaycastHit[] hits = Physics.RaycastAll(new Ray(FireAnchor.position, FireAnchor.forward), 1000, 9);
            foreach (var hit in hits)
            {
                if (hit.collider.gameObject.tag == "Player")
                {
                    hit.collider.gameObject.GetComponent<Player>().Damaged(120);
                }
                else
                {
                    Debug.Log(hit.collider.gameObject.name);
                }
            }
        }

        Mag -= 1;
        // After the last round the magazine reloads; otherwise the gap between shots is 1 / cycle,
        // so cycle 2 gives 0.5 s.
        if(Mag==0)
        {
            StartCoroutine(Reload());
        }
        else
        {
            cooltime = 1 / Weapondata.cycle;
            
        }
    }

    IEnumerator Reload()
    {
        // Clearing the cooldown lets the first shot follow as soon as the Relord-second wait ends.
        cooltime = 0;

        fireable = false;
        yield return new WaitForSeconds(Weapondata.Relord);
        fireable = true;

        Mag = Weapondata.Magagine;
    }

}

/// <summary>
/// Tunable weapon stats asset created from the asset menu; BossGun reads Magagine, Relord, Speed
/// and cycle from it.
/// </summary>
[CreateAssetMenu(menuName = "BossWeaponDatas")]
public class BossWeaponData : ScriptableObject
{
    public int Damage;
    public int Magagine;
    public int Relord;
    public int range;
    public int Speed;
    public float cycle;
}
