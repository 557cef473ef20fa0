/*
 * Tests whether a GameObject falls inside a rectangular sight in front of this transform, using
 * the local positions of corner markers as the rectangle's bounds.
 */
using UnityEngine;

public class TargetSight : MonoBehaviour
{
    [SerializeField]
    private Transform NE;
    [SerializeField]
    private Transform NW;
    [SerializeField]
    private Transform SE;
    [SerializeField]
    private Transform SW;

    public GameObject Target;
    private long Count;
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log(NE.localPosition);
    }
    

    // Update is called once per frame
    void Update()
    {
        
    }
    bool CheckRockable(GameObject g)
    {
        var local = transform.InverseTransformPoint(g.transform.position);
        // Scales the point onto the plane z = 10 in local space, so (2, 1, 20) becomes (1, 0.5,
        // 10); the local.z > 0 test rejects points behind the sight.
        Vector3 onPlane = local * (10.0F / local.z);
        if(local.z > 0 && onPlane.x > SW.localPosition.x && onPlane.y > SW.localPosition.y && onPlane.x < NE.localPosition.x && onPlane.y < NE.localPosition.y)
        {
            return true;
        }
        return false;
    }
}
