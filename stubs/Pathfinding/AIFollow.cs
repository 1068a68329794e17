// Plain stand-in for the A* pathfinding library's AIFollow movement script, written from the game's callers.
using UnityEngine;

/// <summary>
/// The older follower: moves its object to target at speed units a second, along a path searched
/// every repathRate seconds while canSearch (straight on without one), while canMove.
/// </summary>
public class AIFollow : MonoBehaviour
{
    public Transform target;
    public float repathRate = 0.1f;
    public bool canSearch = true;
    public bool canMove = true;
    public float speed = 5f;
    public float rotationSpeed = 5f;
    public float pickNextWaypointDistance = 1f;

    /// <summary>OnTargetReached is called once the agent comes this near the target (flat distance).</summary>
    public float endReachedDistance = 0.2f;

    private AgentState _state;

    protected virtual void Update()
    {
        AgentMotion.Repath(ref _state, transform, target, canSearch, repathRate);
        if (canMove && AgentMotion.Move(ref _state, this, target, speed, rotationSpeed, pickNextWaypointDistance, endReachedDistance))
        {
            OnTargetReached();
        }
    }

    /// <summary>Called once each time the agent arrives at its target.</summary>
    public virtual void OnTargetReached()
    {
    }
}
