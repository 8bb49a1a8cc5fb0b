using UnityEngine;

public class Intersection : MonoBehaviour
{
    // The intersections this one's roads lead to, and for each road its bend id in
    // IntersectionsController.bends, or -1 for a straight road.
    public Intersection[] roads;
    public int[] roadBends;

    public Vector3 position
    {
        get { return transform.position; }
    }
}
