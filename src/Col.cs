using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Has no fields and does nothing in Start or Update.
/// </summary>
public class Col : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
