using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Guide that turns toward the nearest enemy left in the player's list.
/// </summary>
public class S : MonoBehaviour
{
    private List<GameObject> Points;
    private GameObject Target;

    /// <summary>
    /// Keeps the list it is given, so later removals from it are seen here.
    /// </summary>
    public void Starter(List<GameObject> points)
    {
        Points = points;
        RemovedPoints();
    }

    /// <summary>
    /// Picks the nearest enemy still in the list, or none when it is empty.
    /// </summary>
    public void RemovedPoints()
    {
        Target = null;
        float nearDistance = float.MaxValue;
        foreach (var p in Points)
        {
            if (p != null)
            {
                float distance = (p.transform.position - transform.position).sqrMagnitude;
                if (distance < nearDistance)
                {
                    nearDistance = distance;
                    Target = p;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Target != null)
        {
            transform.LookAt(Target.transform);
        }
    }
}
