// Plain stand-in for the A* pathfinding library's graph base class, written from the game's callers.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// A graph of nodes that AstarPath scans, searches and updates.
    /// </summary>
    public abstract class NavGraph
    {
        /// <summary>Index of the graph in AstarPath.graphs; set by AstarPath.Scan.</summary>
        internal int graphIndex;

        /// <summary>True once Scan has built the nodes.</summary>
        internal abstract bool Scanned { get; }

        /// <summary>Builds the nodes and finds which are walkable.</summary>
        public abstract void Scan();

        /// <summary>The nearest node that suits the constraint, searching the whole graph if needed.</summary>
        public abstract NNInfo GetNearestForce(Vector3 position, NNConstraint constraint);

        /// <summary>Applies a graph update to the nodes inside its bounds.</summary>
        internal abstract void Apply(GraphUpdateObject o);

        /// <summary>Numbers the connected walkable regions from firstArea up; returns the next free number.</summary>
        internal abstract int FloodFill(int firstArea);

        /// <summary>The cheapest chain of nodes from start to end, or null when there is none.</summary>
        internal abstract Node[] FindPath(Node start, Node end);
    }
}
