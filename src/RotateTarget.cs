using UnityEngine.UI;
using UnityEngine;

public class RotateTarget : MonoBehaviour
{
    [SerializeField] Image tar;
    float a;
    float f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Spins 90 degrees per second about Z.
        transform.Rotate(0, 0, 90 * Time.deltaTime);
        
        f += Time.deltaTime;
        // The absolute value makes alpha pulse from 0 to 1 and back about once per second. f wraps
        // at 2 to stay small.
        a = Mathf.Abs(Mathf.Sin(f * Mathf.PI));
        Color col = tar.color;
        col.a = a;
        tar.color = col;
        
        if (f >= 2f)
        {
            f -= 2;
        }
    }
}
