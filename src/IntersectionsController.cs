using UnityEngine;
using System.Collections.Generic;

public class IntersectionsController : SingletonBehaviour<IntersectionsController>
{
    public Intersection[] intersections;
    // Each bend's points, from one end of its road to the other.
    public List<List<Vector3>> bends = new List<List<Vector3>>();

    public Intersection NearestIntersection(Vector3 position)
    {
        Intersection nearest = null;
        foreach (Intersection intersection in intersections)
        {
            if (nearest == null || Vector3.Distance(position, intersection.position) < Vector3.Distance(position, nearest.position))
                nearest = intersection;
        }
        return nearest;
    }

    /// <summary>
    /// A random road out of current that does not lead back to previous, unless it is the only one.
    /// When that road has a bend, onBend gets its id, and start is true when its points are listed
    /// from the chosen intersection's end, so they are travelled reversed.
    /// </summary>
    public Intersection NextRandomIntersection(Intersection previous, Intersection current, System.Action<int, bool> onBend)
    {
        List<int> roads = new List<int>();
        for (int i = 0; i < current.roads.Length; i++)
        {
            if (current.roads[i] != previous)
                roads.Add(i);
        }

        int road = roads.Count > 0 ? roads[Random.Range(0, roads.Count)] : Random.Range(0, current.roads.Length);
        Intersection next = current.roads[road];
        int bend = current.roadBends[road];
        if (bend >= 0)
        {
            List<Vector3> points = bends[bend];
            onBend(bend, Vector3.Distance(points[0], next.position) < Vector3.Distance(points[points.Count - 1], next.position));
        }
        return next;
    }
}
