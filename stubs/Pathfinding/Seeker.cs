// Plain stand-in for the A* pathfinding library's Seeker component, written from the game's callers.
using Pathfinding;
using UnityEngine;

/// <summary>
/// Searches paths for its object on the scene's AstarPath.
/// </summary>
public class Seeker : MonoBehaviour
{
    /// <summary>Searches a path from start to end; the callback runs (with the path, maybe in error) before this returns.</summary>
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        Path p = new Path(start, end, callback);
        AstarPath.StartPath(p);
        return p;
    }
}
