/*
 * A leg component that, on each Walk call, sets the Animator's "Walk" flag and eases the leg's
 * local yaw toward the input direction, logging the target yaw. Setparameter passes 10 and false
 * to the Player's SetWalkPram.
 */
using UnityEngine;
public class NewBehaviourScript : MonoBehaviour,LegInterface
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

    public void Setparameter(Player player)
    {
        this.Player = player;
        this.Player.SetWalkPram(10,false);
    }

    //パラメータセットの設定
    public void SetSpeed(int speed,int spin)
    {
        Speed = speed;
        Spin = spin;
    }

    // Update is called once per frame
    void Update()
    {
     
    }

    public void Walk(Vector2 input)
    {

        //アニメーションの切り替え
        if(input.sqrMagnitude > 0.3f)
        {
            Anim.SetBool("Walk", true);
        }
        else
        {
            Anim.SetBool("Walk", false);
        }
        //移動ベクトルを足の向きに適応
        //もし動いていたら

        if (input.sqrMagnitude > 0.3f)
        {
            // The input angle is mapped to yaw as -angle + 180: input left (90°) targets 90° yaw.
            float angle = Vector2.SignedAngle(Vector2.up, input);
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, Quaternion.Euler(0, -angle + 180, 0), 180 * Time.deltaTime);

            // Logs the target yaw on every frame the leg is turning.
            Debug.Log(angle + 180);
        }
        }

}
