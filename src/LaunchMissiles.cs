/*
 * Keeps a pool of inactive missile clones, sized at twice the difficulty, and while enabled
 * launches them from this object's position and rotation every four seconds. Each volley
 * reactivates every pooled missile that is inactive at that moment, and a missile returns to the
 * pool by deactivating itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaunchMissiles : MonoBehaviour
{
    public GameObject        Missile;
    List<GameObject> Missiles;

    private int pooledAmount;
    private float timers = 0;
    private GameObject player;

    public bool enable;

    // Start is called before the first frame update
    void Start()
    {
        // 難易度に合わせて弾の出現個数を増やす
        pooledAmount = Title.Difficulty * 2;
        // Playerのオブジェクトを取得
        player = GameObject.FindGameObjectWithTag("Player");
        // リストを生成
        Missiles = new List<GameObject>();

        // オブジェクトをリストに格納(一時非表示に)
        for (int i = 0; i < pooledAmount; i++)
        {
            GameObject missile = Instantiate(Missile);
            missile.SetActive(false);
            Missiles.Add(missile);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The timer keeps counting while disabled, so enabling after more than four seconds fires
        // on the very next frame.
        if (enable && timers > 4f)
        {
            Fire();
            timers = 0;
        }

        timers += Time.deltaTime;
    }

    void Fire()
    {
        // プールの数が上限を超えないよう確認しながら一時非表示の弾を出す
        for (int t = 0; t < pooledAmount; t++)
        {
            // Position and rotation are set before SetActive because the missile reads its
            // position and up direction in OnEnable.
            if (Missiles[t].activeInHierarchy == false)
            {
                // 弾(発車口)の位置を自分自身に合わせる
                Missiles[t].transform.position = transform.position;
                // 弾(発車口)の向きを自分自身に合わせる
                Missiles[t].transform.rotation = transform.rotation;
                // 弾の一時非表示を解除
                Missiles[t].SetActive(true);
            }
        }
    }
}
