using UnityEngine;
public class Leg4W : MonoBehaviour,LegInterface
{
    private Player Player;
    private GameObject Playerobj;

    private Vector2 input;
    private float Spin;
    //足にのみつけるパラメータ
    public int Speed;

    private Animator Anim;

    // Start is called before the first frame update
    void Start()
    {
        Anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Hands 3 and true to the player's SetWalkPram. The other leg types pass 1 or 10 with false.
    /// </summary>
    public void Setparameter(Player player)
    {
        this.Player = player;
        this.Player.SetWalkPram(3,true);
    }

    //パラメータセットの設定
    public void SetSpeed(int speed,int spin)
    {
        // Spin arrives as an int and is stored as a float.
        Speed = speed;
        Spin = spin;
    }

    // Update is called once per frame
    void Update()
    {
     
    }

        public void Walk(Vector2 input)
        {
    }





}
