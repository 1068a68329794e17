// Plain stand-in for the A* pathfinding library's movement scripts: the part AIPath and AIFollow share.
using Pathfinding;
using UnityEngine;

/// <summary>
/// What a moving agent remembers between frames. A struct, so that Instantiate's copy of an agent
/// gets its own.
/// </summary>
internal struct AgentState
{
    /// <summary>The current path's points (start point, nodes, end point), or null to go straight.</summary>
    public Vector3[] waypoints;
    public int index;
    public bool searched;
    public float lastSearch;
    public Transform searchedTarget;
    public bool reached;
}

/// <summary>
/// Searching and moving along paths for AIPath and AIFollow. Distances are measured flat (x and z);
/// the agent keeps its own height.
/// </summary>
internal static class AgentMotion
{
    /// <summary>Searches again when the target changed or repathRate seconds have passed (only while canSearch).</summary>
    public static void Repath(ref AgentState s, Transform self, Transform target, bool canSearch, float repathRate)
    {
        if (!ReferenceEquals(target, s.searchedTarget))
        {
            s.waypoints = null;
            s.searchedTarget = target;
            s.searched = false;
        }
        if (canSearch && (!s.searched || Time.time - s.lastSearch >= repathRate))
        {
            Search(ref s, self, target);
        }
    }

    /// <summary>Searches a path from the agent to the target; without a graph or a path the agent goes straight.</summary>
    public static void Search(ref AgentState s, Transform self, Transform target)
    {
        s.searched = true;
        s.lastSearch = Time.time;
        s.searchedTarget = target;
        s.waypoints = null;
        if (target == null || AstarPath.active == null)
        {
            return;
        }
        Path p = new Path(self.position, target.position, null);
        AstarPath.StartPath(p);
        if (!p.error)
        {
            s.waypoints = p.vectorPath;
            s.index = 1;
        }
    }

    /// <summary>
    /// Moves the agent one frame toward the target (along the waypoints when there are some) and
    /// turns it toward the movement. True on the frame it comes within endReachedDistance.
    /// </summary>
    public static bool Move(ref AgentState s, Component agent, Transform target, float speed, float turningSpeed, float pickNextWaypointDist, float endReachedDistance)
    {
        Vector3[] wp = s.waypoints;
        if (target == null && wp == null)
        {
            return false;
        }
        Transform t = agent.transform;
        Vector3 pos = t.position;
        Vector3 end = target != null ? target.position : wp[wp.Length - 1];
        if (Flat(end - pos).magnitude <= endReachedDistance)
        {
            bool first = !s.reached;
            s.reached = true;
            return first;
        }
        s.reached = false;
        Vector3 steer = end;
        if (wp != null)
        {
            while (s.index < wp.Length - 1 && Flat(wp[s.index] - pos).magnitude < pickNextWaypointDist)
            {
                s.index++;
            }
            if (s.index < wp.Length - 1)
            {
                steer = wp[s.index];
            }
        }
        Vector3 dir = Flat(steer - pos);
        float distance = dir.magnitude;
        if (distance < 0.0001f)
        {
            return false;
        }
        float step = speed * Time.deltaTime;
        if (steer == end)
        {
            step = Mathf.Min(step, distance);
        }
        Vector3 move = dir * (step / distance);
        t.rotation = Quaternion.Slerp(t.rotation, Quaternion.LookRotation(dir), turningSpeed * Time.deltaTime);
        CharacterController controller = agent.GetComponent<CharacterController>();
        if (controller != null)
        {
            controller.Move(move);
        }
        else
        {
            t.position = pos + move;
        }
        return false;
    }

    static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }
}
