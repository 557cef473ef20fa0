/*
 * A turret weapon that aims two pivots at a predicted intercept point and fires pooled bullets
 * while its input button is held. Setparameter must be called first. It stores the weapon data,
 * prebuilds one inactive bullet per magazine round and starts Reload, so firing waits one reload
 * delay. Each Update with an enemy set, LinePrediction2 leads the target, SideRot and upRot turn
 * the yaw and pitch pivots toward that point within limits, and firing is gated by fireable and
 * cooltime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GunWeapon : MonoBehaviour,WeaponInterface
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
    public List<GameObject> Bulletpool;

    private Weapon0 Weapondata;

    //射速
    private float cooltime;

    private float sideAngle;
    private float upAngle;

    //弾のリロード
    private int Mag;

    private bool fireable;

    private string inputname;

    public bool HasEnemy;

    private Text MagText;


    // Start is called before the first frame update
    void Start()
    { 
        //再度取得
        HasEnemy = false;
        EnemyPos = Vector3.zero;

    }

    /// <summary>
    /// Reload overwrites the label with "RELOAD" right away, and Mag stays 0 until its wait ends.
    /// </summary>
    public void Setparameter(Weapon0 data,string _input,Text _Mag) {
        
        Weapondata = data;
        inputname = _input;
        MagText = _Mag;
        MagText.text = Weapondata.Magagine + " / " + Weapondata.Magagine;
        for (int a = 0; a < Weapondata.Magagine; a++)
        {
            CreateBullet();
        }

        fireable = true;
        StartCoroutine("Reload");
    }

    public void SetEnemy(GameObject _enemy) {
        Enemy = _enemy;
        // Seeding EnemyPos with the current position means the first prediction sees no target
        // motion rather than a jump from the origin.
        EnemyPos = Enemy.transform.position;
        HasEnemy = true;
    }

    public void LostEnemy()
    {
        HasEnemy = false;
    }

    private void CreateBullet() {
        GameObject Bullettemp;
        Bullettemp = Instantiate(Bullet,FireAnchor.position, FireAnchor.rotation);//生成
        Bulletpool.Add(Bullettemp);

        BulletBase bulletbase = Bullettemp.GetComponent<BulletBase>();
        bulletbase.data = Weapondata;
        // All bullets share this list, so a spent bullet re-enters the pool that Fire draws from.
        bulletbase.pool = Bulletpool;
        Bullettemp.SetActive(false);
    }


    private void SideRot(Vector3 Vec) {
        Vector3 EVec = Vec - sideSpin.transform.position;  //自分から見たEVecの位置にするベクトルを求める

        EVec = Vector3.ProjectOnPlane(EVec, sideSpin.up);　//垂直面の投影ベクトルを取得

        float angle = Vector3.SignedAngle(sideSpin.forward, EVec, sideSpin.up); //視点ベクトルとEVECのsideSpinを中心とした角度を求める

        // Turning is capped at 60 degrees per second; at 60 fps each frame turns at most 1 degree.
        angle = Mathf.Clamp(angle, -Time.deltaTime * 60, Time.deltaTime * 60);　//ベクトルに速度をかける
        
        // sideAngle accumulates the yaw applied so far, and a step that would cross a limit is
        // shortened to land on it. For example, with SideMax 45, sideAngle 44.5 and angle 1, the
        // step becomes 0.5 and sideAngle becomes 45.
        if(angle + sideAngle <= SideMin)
        {
            angle = SideMin - sideAngle;
            sideAngle = SideMin;
        }else if (angle + sideAngle >= SideMax)
        {
            angle = SideMax - sideAngle;
            sideAngle = SideMax;
        }
        else
        {
            sideAngle += angle;
        }

        sideSpin.Rotate(new Vector3(0, angle, 0), Space.World);
    }
    private void upRot(Vector3 Vec)
    {
        Vector3 EVec = Vec - upSpin.transform.position;  //自分から見たEVecの位置にするベクトルを求める

        EVec = Vector3.ProjectOnPlane(EVec, upSpin.right);　//垂直面の投影ベクトルを取得

        float angle2 = Vector3.SignedAngle(upSpin.forward, EVec, upSpin.right); //視点ベクトルとEVECのTankControllerを中心とした角度を求める

        angle2 = Mathf.Clamp(angle2, -Time.deltaTime * 60, Time.deltaTime * 60);　//ベクトルに速度をかける

        if (angle2 + upAngle <= UpMin)
        {
            angle2 = UpMin - upAngle;
            upAngle = UpMin;
        }
        else if (angle2 + upAngle >= UpMax)
        {
            angle2 = UpMax - upAngle;
            upAngle = UpMax;
        }
        else
        {
            upAngle += angle2;
        }
        upSpin.Rotate(new Vector3(angle2, 0, 0), Space.Self);
    }


    /// <summary>
    /// Solves |v·t + h| = bulletSpeed·t for t, the number of frames until a bullet meets a target
    /// that moves v each frame, and returns targetPosition + v·t. bulletSpeed is scaled to
    /// per-frame units to match v, the target's one-frame displacement.
    /// </summary>
    public Vector3 LinePrediction2(Vector3 shotPosition, Vector3 targetPosition, Vector3 targetPrePosition, float bulletSpeed)
    {
        //等速直線運動の敵と等速の弾の予測射撃
        //弾の進む速度＊deltatimeのことだと思われる
        bulletSpeed *= Time.deltaTime;
        //敵のベクトルの求める
        Vector3 v = targetPosition - targetPrePosition;
        //h = P −S
        Vector3 h = targetPosition - shotPosition;

        //a = |V |ˆ2 − vˆ2
        float a = v.sqrMagnitude - bulletSpeed * bulletSpeed;
        //hv = h・V
        float hv = Vector3.Dot(h, v);
        float h2 = h.sqrMagnitude;

        //~~各パラメータがどうなれば弾が届くのかはこれで計算済み

        if (a == 0 && hv == 0)
        {
            //パラメータが0になるとき
            return targetPosition;
        }

        // With equal speeds the quadratic becomes linear, giving t = -h2 / (2·hv).
        if (a == 0)
        {
            // −h2 /2*hv
            return targetPosition + v * (-h2 / hv / 2);
        }

        //√dˆ2 − a*h2
        float d = Mathf.Sqrt(Mathf.Abs(hv * hv - a * h2));

        return targetPosition + v * PlusMin((-hv - d) / a, (-hv + d) / a);
    }
        /// <summary>
        /// Returns the smaller non-negative candidate time, or 0 (aim at the current position) when
        /// both are negative. For example, (-2, 3) gives 3 and (1, 4) gives 1.
        /// </summary>
        public float PlusMin(float a,float b)
        {
            if (a < 0 && b < 0)
            {
                return 0;
            }
            if (a < 0)
            {
                return b;
            }
            if (b < 0)
            {
                return a;
            }
            if (a < b)
            {
                    return a;
            }
            else
        {
            return b;
        }
        }
    private void Update()
    {

        if (HasEnemy) {
            // Speed is doubled to match the launch velocity Fire gives bullets.
            Vector3 EVec = LinePrediction2(FireAnchor.position, Enemy.transform.position, EnemyPos, Weapondata.Speed * 2);

            //銃口と敵座標のベクトルを求める
             SideRot(EVec);


            upRot(EVec);
            //敵座標の更新
            EnemyPos = Enemy.transform.position;
        }

        //検知したら射撃をする

        if (fireable)
        {
            // The cooldown only counts down while fireable. Reload zeroes it, so the first shot
            // after reloading fires at once.
            if (cooltime > 0)
            {
                cooltime -= Time.deltaTime;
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


    public void Fire() {
        GameObject Bullettemp;
        // Takes the oldest pooled bullet; while every bullet is still in flight there is none to fire.
        if (Bulletpool.Count == 0) return;
        Bullettemp = Bulletpool[0];
        // Taking index 0 uses the bullet that has been back in the list longest.
        Bulletpool.RemoveAt(0);


        Bullettemp.transform.position = FireAnchor.position;
        Bullettemp.transform.rotation = FireAnchor.rotation;
        //ここまでオブジェクトアクティブ化

        //生成時初期化
        Bullettemp.GetComponent<BulletBase>().Initialize();
        Bullettemp.SetActive(true);

        Bullettemp.GetComponent<Rigidbody>().velocity = (FireAnchor.forward * Weapondata.Speed) * 2;
        Mag -= 1;
        MagText.text = Mag + " / " + Weapondata.Magagine;

        // The last round starts Reload instead of a cooldown, leaving fireable false for
        // Weapondata.Relord seconds.
        if (Mag <= 0)
        {
            StartCoroutine("Reload");
        }
        else
        {
            // cycle is shots per second, so a cycle of 4 gives 0.25 s between shots.
            cooltime = 1.0f / Weapondata.cycle;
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
