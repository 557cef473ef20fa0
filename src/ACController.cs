/*
 * Turns player-one stick and button input into movement of this object's Rigidbody. Update only
 * samples the two axes and the boost and jump buttons into fields. FixedUpdate passes the axes to
 * Move on each physics step. Move scales the axis pair through ReturnRad, triples it while
 * boosting, rotates it into the object's facing and eases the current velocity toward it.
 */
using UnityEngine.UI;
using UnityEngine;

public class ACController : MonoBehaviour
{
    int hp = 1000;
    [SerializeField]
    Slider EP;
    [SerializeField]
    Slider HP;
    [SerializeField]
    Text AP;
    float ep = 100;
    [SerializeField]
    Text[] Bullet;
    Rigidbody rid;
    GameObject LeftWep;
    GameObject RightWep;
    GameObject Legs;
    bool Boost;
    bool Jump;
    float velx, vely, CameraSpeed = 30;
    float Speed = 80;
    [SerializeField] GameObject Sight;
    int Count;
    // Start is called before the first frame update
    void Start()
    {
        // Cached once here because Move writes to this body on every physics step.
        rid = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        velx = Input.GetAxis("1pHorizontal");
        vely = Input.GetAxis("1pVertical");
        if (Input.GetButton("1pBoost"))
        {
            Boost = true;
        }
        else
        {
            Boost = false;
        }
        if (Input.GetButton("1pJump"))
        {
            Jump = true;
        }
        else
        {
            Jump = false;
        }
    }
    private void FixedUpdate()
    {
        Move(velx, vely);
    }
    /// <summary>
    /// Sets yaw only, advancing it by h times CameraSpeed degrees per second; v is ignored, and
    /// pitch and roll are reset to zero.
    /// </summary>
    void CameraRot(float v, float h)
    {
        Vector3 rot = transform.localRotation.eulerAngles;
        transform.localRotation = Quaternion.Euler(0, rot.y + h * Time.deltaTime * CameraSpeed, 0);
    }
    /// <summary>
    /// Converts to polar form and back with the angle negated, which amounts to (x * force, -y *
    /// force). For example, (0, 1) with force 80 gives angle -π/2 and returns (0, -80).
    /// </summary>
    Vector2 ReturnRad(Vector2 vec,float force) {

        float r = (float)System.Math.Sqrt(vec.x * vec.x + vec.y * vec.y);
        float angle = -(float)System.Math.Atan2(vec.y, vec.x);
        return new Vector2(Mathf.Cos(angle) * force * r, Mathf.Sin(angle) * force * r);
    }
    void Move(float v,float h)
    {

        Vector2 vec = new Vector2(v, h);
        vec = ReturnRad(vec, Speed);
        float f = 1;
        if (Boost)
        {
            f = 3;
            
        }
        // Keeps the current vertical velocity so gravity and jumps are untouched, and moves 8% of
        // the way toward the target on each physics step.
        rid.velocity = Vector3.Lerp(rid.velocity, transform.rotation * new Vector3(-vec.x * f, rid.velocity.y, -vec.y*f), 0.08f);
        
        Debug.Log(new Vector3(-h, 0, -v)+"to"+ vec);
    }
}
