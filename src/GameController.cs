/*
 * Holds an inspector-set Difficulty value; its Start and Update do nothing.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{

    public int Difficulty;

    void Start()
    {
    
    }

    void Update()
    {
        
    }
}
