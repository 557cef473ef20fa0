/*
 * A pooled projectile that charges the distance it moves each frame against its range and, when
 * spent, adds itself back to a shared list and deactivates. Initialize must run each time it is
 * fired. It is also pooled when it hits anything but a bullet or the player, or enters a "Stage"
 * trigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletBase : MonoBehaviour
{
    public Weapon0 data;
    public float range;
    // Start is called before the first frame update
    void Start()
    {
    }
    private void Update()
    {
        Move();
    }

    private Vector3 BefPos;
    public void Initialize() {
        GetComponent<TrailRenderer>().Clear();
        BefPos = transform.position;
        // Range is data.range scaled by ten: a data.range of 5 gives 50 world units of travel.
        range = data.range * 10;
    }
    private void Move() {
        // Initialize resets BefPos after the bullet is placed at the muzzle, so the jump from its
        // last resting place is not charged against range.
        range -=  Vector3.Distance(transform.position, BefPos);
        if (range < 0)
        {
            DestoryBullet();
        }
        BefPos = transform.position;
    }

    public List<GameObject> pool;
    private void DestoryBullet() {
        // A second hit in the same physics step must not pool the bullet twice.
        if (!pool.Contains(this.gameObject)) pool.Add(this.gameObject);
        this.gameObject.SetActive(false);
    }
    private void OnCollisionEnter(Collision collision)
    {
        // Hits on other bullets or the player are ignored, so the bullet keeps flying. Any other
        // hit pools it, whether or not damage was dealt.
        if (collision.gameObject.tag != "Bullet" && collision.gameObject.tag != "Player"){
            // The check uses the hit object's root, so striking a child collider still reaches the
            // enemy's NavTank1 or NavBoss. A root tagged Enemy with neither component takes no
            // damage.
            if (collision.transform.root.tag == "Enemy")
            {
                if (collision.transform.root.GetComponent<NavTank1>())
                {
                    collision.transform.root.GetComponent<NavTank1>().takeDamage(data.Damage);
                    Debug.Log(collision.transform.root.GetComponent<NavTank1>().HP);
                }
                else if (collision.transform.root.GetComponent<NavBoss>())
                {
                    collision.transform.root.GetComponent<NavBoss>().takeDamage(data.Damage);
                    Debug.Log(collision.transform.root.GetComponent<NavBoss>().HP);
                }
            }

            DestoryBullet();
        }
    }


    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Stage")
        {
            DestoryBullet();
        }
    }
}
