using UnityEngine;

/// <summary>
/// Spins RotGun only while _fire is set.
/// </summary>
public class Guttring : MonoBehaviour
{
    [SerializeField] private GameObject RotGun;

    public bool _fire;

    // Update is called once per frame
    void Update()
    {
        if (_fire)
        {
            // Rotates 300 degrees per second about the local X axis, independent of frame rate.
            RotGun.transform.Rotate(300f * Time.deltaTime, 0, 0);
        }
    }
}
