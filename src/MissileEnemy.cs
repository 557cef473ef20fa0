/*
 * Homes a pooled missile on the player by solving, every frame, for the constant acceleration that
 * would bring it to the player's current position when TimeLeft, a random 2 to 4 seconds, runs
 * out. Under offTime remaining it stops steering and speeds up along its last velocity; it
 * deactivates on touching the player or stage, or two seconds after TimeLeft reaches zero.
 */
using UnityEngine;

public class MissileEnemy : MonoBehaviour
{
    GameObject Player;
    GameObject expol;
    private Vector3 vec;
    private Vector3 lastvec;
    private Vector3 pos;
    private Vector3 beforepos;
    private const float offTime = 0.6f;
    private float TimeLeft;
    private float trailTime;
    // Start is called before the first frame update
    void Start()
    {

    }

    void Awake()
    {

    }

    private void OnEnable()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        vec = gameObject.transform.up * 10f;
        pos = transform.position;
        TimeLeft = Random.Range(2f, 4f);
        beforepos = Vector3.zero;
        GetComponent<TrailRenderer>().enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(transform.position + 100 * lastvec);
        var d = (this.Player.transform.position - pos);

        var a = Vector3.zero;
        // From d = v·t + a·t²/2 this gives a = 2(d − v·t)/t²: with d = (0,0,20), v = 0 and t = 2,
        // a is (0,0,10).
        a += (d - vec * TimeLeft) * 2 / (TimeLeft * TimeLeft);

        TimeLeft -= Time.deltaTime;

        vec += a * Time.deltaTime;

        if (TimeLeft > offTime)
        {
            pos += vec * Time.deltaTime;
            lastvec = vec;
        }
        else
        {
            lastvec *= 1.1f;
            pos += lastvec * Time.deltaTime;
        }
        transform.position = pos;

        if (TimeLeft < -2f)
        {
            Destroyed();
        }
    }

    private void OnTriggerEnter(Collider collision)
    {
        if (collision.tag == "Player")
        {
            collision.gameObject.GetComponent<Player>().Damaged(10);

            Destroyed();
        }

        if (collision.tag == "Stage")
        {
            Destroyed();
        }
    }

    /// <summary>
    /// Clearing and disabling the trail stops a reused missile from drawing a line from its old
    /// place; OnEnable turns it back on.
    /// </summary>
    private void Destroyed()
    {
        GetComponent<TrailRenderer>().Clear();
        GetComponent<TrailRenderer>().enabled = false;
        this.gameObject.SetActive(false);
    }

    private void OnDisable()
    {

    }
}
