// Plain stand-in for the A* pathfinding library's grid node, written from the game's callers.
namespace Pathfinding.Nodes
{
    /// <summary>
    /// A cell of a GridGraph, knowing its index and which of its eight neighbours it connects to.
    /// </summary>
    public class GridNode : Node
    {
        /// <summary>Bit i set when the node connects to its neighbour at GridGraph.neighbourOffsets[i].</summary>
        internal int connections;

        internal int index;

        /// <summary>The node's index in GridGraph.nodes.</summary>
        public int GetIndex()
        {
            return index;
        }

        /// <summary>True when the node connects to the neighbour in direction i (0-3 straight, 4-7 diagonal).</summary>
        public bool GetConnection(int i)
        {
            return ((connections >> i) & 1) != 0;
        }
    }
}
