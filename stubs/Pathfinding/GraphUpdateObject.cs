// Plain stand-in for the A* pathfinding library's graph update, written from the game's callers.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// A change to the nodes inside bounds: recheck obstacles, force walkability, add penalty.
    /// </summary>
    public class GraphUpdateObject
    {
        /// <summary>The nodes whose position lies inside these bounds (seen from above) are updated.</summary>
        public Bounds bounds;

        /// <summary>Recheck the nodes against the scene's colliders.</summary>
        public bool updatePhysics = true;

        /// <summary>When set, the nodes' walkable becomes setWalkability.</summary>
        public bool modifyWalkability;
        public bool setWalkability;

        /// <summary>Added to each node's penalty (which never goes below zero).</summary>
        public int addPenalty;

        public GraphUpdateObject(Bounds b)
        {
            bounds = b;
        }
    }
}
