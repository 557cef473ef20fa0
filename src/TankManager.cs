/*
 * Spawns enemy tanks at fixed map positions when the scene starts. Title.Difficulty sets the count
 * to 5, 10 or 20, and each tank gets this manager, the player and the destroyer. getTankBullet
 * pools missile objects: it hands back an inactive pooled missile or instantiates and registers a
 * new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class TankManager : MonoBehaviour
{
    public List<TankBullet> list_Tank_Bullets;
    GameObject tankBullet;
    [SerializeField]
    GameObject Tank;
    public Destroyer _destoryer;
    [SerializeField]
    Player _Player;

    void Start()
    {
        list_Tank_Bullets = new List<TankBullet>();
        // Loaded once, then instantiated on demand when the pool has no free missile.
        tankBullet = Resources.Load<GameObject>("Prefabs/TankMissile");
        // Twenty entries, enough for the largest count. Each x and y become the world x and z of a
        // spawn.
        Vector2[] Pos = { new Vector2(0, 0), new Vector2(30, 5), new Vector2(75, 6), new Vector2(65, 40), new Vector2(35, 70), new Vector2(-60, 5), new Vector2(30, 5), new Vector2(-80, -60), new Vector2(-50, -60), new Vector2(-60, -76), new Vector2(-16, -76), new Vector2(30, 20), new Vector2(42, -76), new Vector2(65, 50), new Vector2(40, -52), new Vector2(-10, 10), new Vector2(35, 10), new Vector2(-45, -24), new Vector2(80, -24), new Vector2(80, 50) };
        int Count = 0;
        switch (Title.Difficulty)
        {
            case 1:
                Count = 5;
                break;
            case 2:
                Count = 10;
                break;
            case 3:
                Count = 20;
                break;
        }
        Debug.Log(Title.Difficulty);
        Debug.Log(Count);
        for (int i = 0; i < Count; i++)
        {
            CreateTank(Pos[i]);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The Tank prefab must carry NavTank1 and EnemyInsight components. Tanks spawn 10 units above
    /// the ground plane.
    /// </summary>
    public void CreateTank(Vector2 Pos)
    {
        var tank = Instantiate(Tank);
        tank.transform.position = new Vector3(Pos.x, 10, Pos.y);
        tank.GetComponent<NavTank1>().Manager = this;
        tank.GetComponent<EnemyInsight>().player = _Player;
        tank.GetComponent<EnemyInsight>().destoryer = _destoryer;
    }

    /// <summary>
    /// Reuse is decided by activeSelf, so a missile returns to the pool once something deactivates
    /// it. A new missile is registered, given Damage 14 and returned inactive.
    /// </summary>
    public GameObject getTankBullet()
    {
        foreach (TankBullet Bullet in list_Tank_Bullets)
        {
            if (!Bullet.gameObject.activeSelf)
            {
                Bullet.Init();
                return Bullet.gameObject;
            }
        }
        var newBullet = Instantiate(tankBullet);
        newBullet.SetActive(false);
        TankBullet script = newBullet.GetComponent<TankBullet>();
        list_Tank_Bullets.Add(script);
        script.Damage = 14;
        script.Init();
        return newBullet;
    }
}
