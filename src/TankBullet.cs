using UnityEngine;

/// <summary>
/// Pooled tank shot: it retires with SetActive(false), which is how the pools find a free shot.
/// </summary>
public class TankBullet : MonoBehaviour
{
    public int Damage;
    private const float lifeTime = 5f;
    private float flightTime;

    /// <summary>
    /// Readies the shot for another flight: its flight time starts again and it stops.
    /// </summary>
    public void Init()
    {
        flightTime = 0;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        flightTime += Time.deltaTime;
        if (flightTime > lifeTime)
        {
            Retire();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            other.gameObject.GetComponent<Player>().Damaged(Damage);
            Retire();
        }

        if (other.tag == "Stage")
        {
            Retire();
        }
    }

    private void Retire()
    {
        this.gameObject.SetActive(false);
    }
}
