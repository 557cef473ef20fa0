/*
 * Runs a turret shotgun. Setparameter fills a pool of inactive bullets sized to the magazine and
 * starts a reload; after that, Update counts down the cooldown and fires while the input button is
 * held. While an enemy is set, each frame predicts where it will be from its movement since the
 * last frame. It then turns the yaw and pitch pivots toward that point at a limited rate, within
 * fixed angle limits. The Reload coroutine blocks firing for the weapon's reload time and then
 * refills the round count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UIElements;

public class ShotGun : MonoBehaviour,WeaponInterface
{
    [SerializeField]
    private Transform FireAnchor;
    [SerializeField]
    private Transform sideSpin;
    [SerializeField]
    private Transform upSpin;
    [SerializeField]
    private GameObject Bullet;

    [SerializeField]
    private float SideMin;
    [SerializeField]
    private float SideMax;
    [SerializeField]
    private float UpMin;
    [SerializeField]
    private float UpMax;

    public GameObject Enemy;

    private Vector3 EnemyPos;

    /// <summary>
    /// Every bullet gets this same list through BulletBase.pool; Fire takes bullets from the front
    /// and only fires when at least five are present.
    /// </summary>
    public List<GameObject> Bulletpool;

    private Weapon0 Weapondata;

    private float cooltime;
    /// <summary>
    /// Yaw and pitch applied so far, in degrees, added up from zero and kept within
    /// SideMin..SideMax and UpMin..UpMax.
    /// </summary>
    private float sideAngle;
    private float upAngle;

    private int Mag;

    private bool fireable;

    private string inputname;

    public bool HasEnemy;

    private Text MagText;
    // Start is called before the first frame update
    void Start()
    {
        HasEnemy = false;
        EnemyPos = Vector3.zero;
    }
    public void Setparameter(Weapon0 data,string _input,Text _Mag)
    {
        Weapondata = data;
        inputname = _input;
        MagText = _Mag;
        MagText.text = Weapondata.Magagine + " / " + Weapondata.Magagine;

        for(int i = 0; i < Weapondata.Magagine; i++)
        {
             CreateBullet();
        }
        fireable = true;
        // A coroutine runs up to its first yield at once, so fireable is false again before this
        // returns, and firing waits until the first reload time has passed.
        StartCoroutine("Reload");

    }

    public void SetEnemy(GameObject _enemy)
    {
        Enemy = _enemy;
        // Starting the previous position at the current one makes the first prediction see no
        // movement.
        EnemyPos = Enemy.transform.position;
        HasEnemy = true;
    }
    public void LostEnemy()
    {
        HasEnemy = false;
    }
    private void CreateBullet()
    {
        var obj = Instantiate(Bullet, FireAnchor.position, FireAnchor.rotation);
        Bulletpool.Add(obj);
        var bulletbase = obj.GetComponent<BulletBase>();
        bulletbase.data = Weapondata;
        bulletbase.pool = Bulletpool;
        obj.SetActive(false);
    }

    private void SideRot(Vector3 Vec)
    {
        Vector3 targetPos = Vec - sideSpin.transform.position;
        targetPos = Vector3.ProjectOnPlane(targetPos, sideSpin.up);
        var angle = Vector3.SignedAngle(sideSpin.forward, targetPos, sideSpin.up);
        // Turns at most 60 degrees per second, so at 60 frames per second that is one degree per
        // frame.
        angle = Mathf.Clamp(angle, -Time.deltaTime * 60F, Time.deltaTime * 60);
        // If the step would cross a limit, it is shortened to land exactly on it: with sideAngle
        // 29.5 and SideMax 30, a step of 1 becomes 0.5.
        if(angle + sideAngle<= SideMin)
        {
            angle = SideMin - sideAngle;
            sideAngle = SideMin;
        }
        else if (angle + sideAngle >= SideMax)
        {
            angle = SideMax - sideAngle;
            sideAngle = SideMax;
        }
        else
        {
            sideAngle += angle;
        }
        sideSpin.Rotate(new Vector3(0F, angle, 0F), Space.World);
    }

    private void upRot(Vector3 Vec)
    {
        Vector3 targetPos = Vec - upSpin.transform.position;
        targetPos = Vector3.ProjectOnPlane(targetPos, upSpin.right);
        var angle = Vector3.SignedAngle(upSpin.forward, targetPos, upSpin.right);
        angle = Mathf.Clamp(angle, -Time.deltaTime * 60, Time.deltaTime * 60);
        if (angle + upAngle <= UpMin)
        {
            angle = UpMin - upAngle;
            upAngle = UpMin;
        }else if(angle + upAngle >= UpMax)
        {
            angle = UpMax - upAngle;
            upAngle = UpMax;
        }
        else
        {
            upAngle += angle;
        }
        upSpin.Rotate(new Vector3(angle, 0F, 0F), Space.Self);
    }
    /// <summary>
    /// Solves |D + V t| = s t for t, with V the target's move since the last frame and s the
    /// bullet's travel per frame. That gives a t² + 2b t + c = 0.
    /// </summary>
    public Vector3 LinePrediction2(Vector3 shotPosition, Vector3 targetPosition, Vector3 targetPrePosition,float bulletSpeed)
    {
        // Converts the speed to distance per frame so it matches V, which is the target's movement
        // over one frame; the root t then counts frames.
        bulletSpeed *= Time.deltaTime;

        Vector3 V = targetPosition - targetPrePosition;
        Vector3 D = targetPosition - shotPosition;
        float a = V.sqrMagnitude - bulletSpeed * bulletSpeed;
        float b = Vector3.Dot(D, V);
        float c = D.sqrMagnitude;

        if (a == 0 && b == 0) { return targetPosition ; }
        // With a = 0 the equation is linear, 2b t + c = 0, so t = -c / (2b).
        if (a == 0) { return targetPosition + V * (-c / b / 2f); }

        float d = Mathf.Sqrt(Mathf.Abs(b * b - a * c));

        // Aims using the smallest non-negative root; if both roots are negative, PlusMin returns 0
        // and the current position is used. For example, roots -2 and 3 give t = 3, so the aim
        // point is targetPosition + 3V.
        return targetPosition + V * PlusMin((-b - d) / a, (-b + d) / a);
    }
    public float PlusMin(float a, float b) {
        if(a < 0 && b < 0)
        {
            return 0;
        }
        if(a < 0)
        {
            return b;
        }
        if(b < 0)
        {
            return a;
        }
        if(a < b)
        {
            return a;
        }
        return b;
    }
    // Update is called once per frame
    void Update()
    {
        
        if (HasEnemy)
        {
            Vector3 targetPos = LinePrediction2(FireAnchor.position, Enemy.transform.position, EnemyPos, Weapondata.Speed * 10);
            SideRot(targetPos);
            upRot(targetPos);
            // Stored after predicting, so that next frame's V is the enemy's movement across this
            // frame.
            EnemyPos = Enemy.transform.position;
        }
       
        if (fireable)
        {
            if (cooltime > 0)
            {
                cooltime -= Time.deltaTime ;
            }
            else
            {
                if (Input.GetButton(inputname))
                {
                    Fire();
                }
            }
        }
    }

    public void Fire()
    {
        // A volley of five pellets from the front of the pool. Each gets a random rotation of up
        // to ±5 degrees on every axis. It waits while fewer than five are back in the pool.
        if (Bulletpool.Count < 5) return;
        for(int i = 0; i < 5; i++)
        {
            GameObject obj = Bulletpool[0];
            Bulletpool.RemoveAt(0);
            obj.transform.position = FireAnchor.position;
            obj.transform.rotation = FireAnchor.rotation;
            obj.GetComponent<BulletBase>().Initialize();
            obj.SetActive(true);
            obj.GetComponent<Rigidbody>().velocity = Quaternion.Euler(UnityEngine.Random.Range(-5F, 5F), UnityEngine.Random.Range(-5F, 5F), UnityEngine.Random.Range(-5F, 5F)) * FireAnchor.forward * Weapondata.Speed * 10;
            // Each pellet takes one round. While rounds remain, the cooldown is set to 1 / cycle
            // seconds (cycle 2 gives 0.5 s); otherwise Reload starts.
            Mag -= 1;
            MagText.text = Mag + " / " + Weapondata.Magagine;
            if (Mag <= 0)
            {
                StartCoroutine("Reload");
            }
            else
            {
                cooltime = 1.0F / Weapondata.cycle;
            }
        }
        
    }
    IEnumerator Reload()
    {
        MagText.text = "RELOAD";
        cooltime = 0;
        fireable = false;
        yield return new WaitForSeconds(Weapondata.Relord);
        fireable = true;
        Mag = Weapondata.Magagine;
        MagText.text = Mag + " / " + Weapondata.Magagine;
    }
}
