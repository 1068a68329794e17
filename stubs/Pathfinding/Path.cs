// Plain stand-in for the A* pathfinding library's path, written from the game's callers.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>Called when a path has been searched (also when it failed: see Path.error).</summary>
    public delegate void OnPathDelegate(Path p);

    /// <summary>
    /// A search from startPoint to endPoint over the nodes nearest them, and its result.
    /// </summary>
    public class Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;
        public OnPathDelegate callback;

        /// <summary>The walkable nodes nearest the start and end points.</summary>
        public Node startNode;
        public Node endNode;

        /// <summary>The nodes from startNode to endNode; null when the search failed.</summary>
        public Node[] path;

        /// <summary>startPoint, the node positions, then endPoint; null when the search failed.</summary>
        public Vector3[] vectorPath;

        /// <summary>True when no path exists (no graph, no walkable node near an end, or the ends in different areas).</summary>
        public bool error;
        public string errorLog = "";

        public Path(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            startPoint = start;
            endPoint = end;
            this.callback = callback;
        }

        /// <summary>Searches the graphs of astar, filling path and vectorPath or setting error.</summary>
        internal void Calculate(AstarPath astar)
        {
            path = null;
            vectorPath = null;
            if (astar == null)
            {
                Fail("There is no AstarPath in the scene");
                return;
            }
            startNode = astar.GetNearest(startPoint, NNConstraint.Default).node;
            endNode = astar.GetNearest(endPoint, NNConstraint.Default).node;
            if (startNode == null || endNode == null)
            {
                Fail("No walkable node near the " + (startNode == null ? "start" : "end") + " point");
                return;
            }
            Node[] found = startNode.area == endNode.area ? astar.graphs[startNode.graphIndex].FindPath(startNode, endNode) : null;
            if (found == null)
            {
                Fail("The end point cannot be reached from the start point");
                return;
            }
            path = found;
            vectorPath = new Vector3[found.Length + 2];
            vectorPath[0] = startPoint;
            for (int i = 0; i < found.Length; i++)
            {
                vectorPath[i + 1] = (Vector3)found[i].position;
            }
            vectorPath[found.Length + 1] = endPoint;
        }

        void Fail(string message)
        {
            error = true;
            errorLog = message;
        }
    }
}
