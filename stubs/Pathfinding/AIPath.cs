// Plain stand-in for the A* pathfinding library's AIPath movement script, written from the game's callers.
using UnityEngine;

/// <summary>
/// Moves its object to target at speed units a second, along a path searched every repathRate
/// seconds while canSearch (straight on when there is no graph or no path), while canMove.
/// Uses the object's CharacterController to move when it has one.
/// </summary>
public class AIPath : MonoBehaviour
{
    public Transform target;
    public float repathRate = 0.5f;
    public bool canSearch = true;
    public bool canMove = true;
    public float speed = 3f;
    public float turningSpeed = 5f;

    /// <summary>OnTargetReached is called once the agent comes this near the target (flat distance).</summary>
    public float endReachedDistance = 0.2f;

    /// <summary>A waypoint this near counts as passed.</summary>
    public float pickNextWaypointDist = 2f;

    private AgentState _state;

    protected virtual void Start()
    {
        if (canSearch)
        {
            SearchPath();
        }
    }

    protected virtual void Update()
    {
        AgentMotion.Repath(ref _state, transform, target, canSearch, repathRate);
        if (canMove && AgentMotion.Move(ref _state, this, target, speed, turningSpeed, pickNextWaypointDist, endReachedDistance))
        {
            OnTargetReached();
        }
    }

    /// <summary>Searches a new path to target now.</summary>
    public virtual void SearchPath()
    {
        AgentMotion.Search(ref _state, transform, target);
    }

    /// <summary>Called once each time the agent arrives at its target.</summary>
    public virtual void OnTargetReached()
    {
    }
}
