using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Health bar in which green shows the current HP fraction and red drains down to it after a delay.
/// </summary>
public class HP : MonoBehaviour
{
    public Image Green;
    public Image Red;

    private float GreenHP;
    private float RedHP;

    public int MaxHP;
    public int NowHP;
    
    //減るバーか判断。
    public bool Checkdec;

    private float d,dec;

    public void Damaged()
    {
        Debug.Log(NowHP + "And" + MaxHP);
        // The cast avoids integer division: 30 of 120 gives 0.25. MaxHP must be non-zero.
        Green.fillAmount = (float)NowHP/MaxHP;
    }

    // Start is called before the first frame update
    void Start()
    {
        GreenHP = 1f;
        RedHP = 1f;
        Green.fillAmount = GreenHP;
        Red.fillAmount = RedHP;
    }

    //バーの減りを擬似的に
    void DecentRed()
    {
        RedHP -= 0.01f;
        Red.fillAmount = RedHP;

        // Snaps red to green and stops the repeat; CancelInvoke stops every invoke on this
        // component.
        if (Red.fillAmount <= Green.fillAmount)
        {
            RedHP = Green.fillAmount;
            Checkdec = false;

            CancelInvoke();
        }
    }

    // Update is called once per frame
    void Update()
    {
        //フィルがレッドを超え、かつDecentがfalseを満たす場合DecentRedを起動。
        if (Green.fillAmount < Red.fillAmount && Checkdec == false)
        {
            // Guards against starting a second repeating drain while one is running.
            Checkdec = true;
            // After 0.5 seconds, red drops 0.01 every 0.02 seconds, i.e. half the bar per second.
            InvokeRepeating(nameof(DecentRed), 0.5f, 0.02f);
        }
    }
}
