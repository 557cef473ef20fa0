using UnityEngine;

public class TestScript_move : MonoBehaviour
{
    float f; 
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        f += Time.deltaTime;
        // x and z are always equal, so the path is an ellipse in the plane x = z, repeating about
        // every 4 seconds.
        transform.position = new Vector3(5 * Mathf.Cos(0.5f * f * 3.14f), 5 * Mathf.Sin(0.5f * f * 3.14f),5 * Mathf.Cos(0.5f * f * 3.14f));
    }
}
