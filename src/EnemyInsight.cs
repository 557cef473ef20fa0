/*
 * Keeps the Player's InsightEnemy list current as this enemy enters a trigger tagged MainCamera
 * and leaves any trigger, and on destruction counts the kill, plays the explosion and removes the
 * enemy from the player's lists before notifying Leader and the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyInsight : MonoBehaviour
{

    public Player player;

    public Destroyer destoryer;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OutSight()
    {
        player.InsightEnemy.Remove(this.gameObject);
    }

    public void Destroyed()
    {
        ScoreManager.defeatedEnemy += 1;
        OutSight();
        destoryer.Destroyed(this.transform.position);
        player.EnemyList.Remove(this.gameObject);
        player.Leader.RemovedPoints();
        player.LostEnemy();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "MainCamera")
        {
            player.InsightEnemy.Add(this.gameObject);
        }
        Debug.Log(this.gameObject);
    }

    private void OnTriggerExit(Collider other)
    {
        // Any trigger exit removes the enemy, whatever the other collider's tag.
        OutSight();
        Debug.Log("Insight");
    }

}
