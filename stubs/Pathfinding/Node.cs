// Plain stand-in for the A* pathfinding library's graph node, written from the game's callers.
namespace Pathfinding
{
    /// <summary>
    /// One point of a graph that paths run through.
    /// </summary>
    public class Node
    {
        /// <summary>Where the node lies, in Int3 units.</summary>
        public Int3 position;

        /// <summary>False where an obstacle or a graph update closed the node.</summary>
        public bool walkable = true;

        /// <summary>The connected walkable region the node belongs to, from 1 up; 0 for unwalkable nodes.</summary>
        public int area;

        /// <summary>Extra cost of stepping onto the node.</summary>
        public uint penalty;

        /// <summary>Index of the node's graph in AstarPath.graphs.</summary>
        public int graphIndex;
    }
}
