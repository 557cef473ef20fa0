using UnityEngine.UI;
using UnityEngine;

public class DangerUI : MonoBehaviour
{
    [SerializeField] private Image danger;
    private float f;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        f += Time.deltaTime;
        Color col = danger.color;
        // Alpha swings between 0.5 and 1.0 with a period of about 2 seconds. Wrapping f at 2 keeps
        // the sine argument small.
        col.a = 0.75f + 0.25f * Mathf.Sin(f * 3.14f);
        danger.color = col;
        if (f >= 2f)
        {
            f -= 2;
        }
    }
}
