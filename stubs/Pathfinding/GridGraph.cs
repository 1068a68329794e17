// Plain stand-in for the A* pathfinding library's grid graph, written from the game's callers.
using System;
using System.Collections.Generic;
using Pathfinding.Nodes;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// A flat grid of width x depth square nodes of nodeSize, centred on center, each joined to its
    /// eight neighbours. A node is walkable unless an enabled collider on a layer in collisionMask
    /// overlaps the column above it, or a graph update closes it.
    /// </summary>
    public class GridGraph : NavGraph
    {
        static readonly int[] Dx = { 0, 1, 0, -1, 1, 1, -1, -1 };
        static readonly int[] Dz = { -1, 0, 1, 0, -1, 1, 1, -1 };

        public Vector3 center;
        public int width = 100;
        public int depth = 100;
        public float nodeSize = 1f;

        /// <summary>Layers whose colliders block nodes: all but 2 (Ignore Raycast) and 12 (the game's "ignore pathfinding").</summary>
        public int collisionMask = ~((1 << 2) | (1 << 12));

        /// <summary>Width of the checked column, as a fraction of nodeSize.</summary>
        public float collisionDiameter = 1f;

        /// <summary>The checked column runs from collisionOffset to collisionHeight above the node, so ground below does not block.</summary>
        public float collisionHeight = 2f;
        public float collisionOffset = 0.1f;

        /// <summary>The nodes, row by row: index = z * width + x.</summary>
        public GridNode[] nodes;

        /// <summary>Index offsets to the eight neighbours: 0-3 straight (-z, +x, +z, -x), 4-7 diagonal.</summary>
        public int[] neighbourOffsets = new int[8];

        internal override bool Scanned
        {
            get { return nodes != null; }
        }

        public override void Scan()
        {
            nodes = new GridNode[width * depth];
            for (int i = 0; i < 8; i++)
            {
                neighbourOffsets[i] = Dz[i] * width + Dx[i];
            }
            List<Bounds> obstacles = Obstacles();
            for (int z = 0; z < depth; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    GridNode node = new GridNode();
                    node.index = z * width + x;
                    node.graphIndex = graphIndex;
                    node.position = (Int3)NodePosition(x, z);
                    node.walkable = !Blocked(node, obstacles);
                    nodes[node.index] = node;
                }
            }
            Connect();
        }

        public override NNInfo GetNearestForce(Vector3 position, NNConstraint constraint)
        {
            if (nodes == null || nodes.Length == 0)
            {
                return new NNInfo(null);
            }
            constraint = constraint ?? NNConstraint.None;
            float maxDistance = float.PositiveInfinity;
            if (constraint.constrainDistance)
            {
                maxDistance = AstarPath.active != null ? AstarPath.active.maxNearestNodeDistance : 100f;
            }
            int cx = Mathf.Clamp((int)Math.Round((position.x - center.x) / nodeSize + width * 0.5f - 0.5f), 0, width - 1);
            int cz = Mathf.Clamp((int)Math.Round((position.z - center.z) / nodeSize + depth * 0.5f - 0.5f), 0, depth - 1);
            Vector3 cell = NodePosition(cx, cz);
            float d0 = (float)Math.Sqrt((cell.x - position.x) * (cell.x - position.x) + (cell.z - position.z) * (cell.z - position.z));
            GridNode best = null;
            float bestSq = float.PositiveInfinity;
            int rings = Math.Max(width, depth);
            for (int r = 0; r <= rings; r++)
            {
                // No node of ring r is nearer than r * nodeSize - d0.
                float lower = r * nodeSize - d0;
                if (lower > maxDistance || (lower > 0f && lower * lower > bestSq))
                {
                    break;
                }
                for (int x = cx - r; x <= cx + r; x++)
                {
                    for (int z = cz - r; z <= cz + r; z += (x == cx - r || x == cx + r || r == 0) ? 1 : 2 * r)
                    {
                        if (x < 0 || z < 0 || x >= width || z >= depth)
                        {
                            continue;
                        }
                        GridNode node = nodes[z * width + x];
                        if (!constraint.Suitable(node))
                        {
                            continue;
                        }
                        Vector3 d = (Vector3)node.position - position;
                        float sq = d.x * d.x + d.y * d.y + d.z * d.z;
                        if (sq < bestSq)
                        {
                            bestSq = sq;
                            best = node;
                        }
                    }
                }
            }
            if (best == null || bestSq > maxDistance * maxDistance)
            {
                return new NNInfo(null);
            }
            NNInfo info = new NNInfo(best);
            Vector3 p = (Vector3)best.position;
            float half = nodeSize * 0.5f;
            info.clampedPosition = new Vector3(Mathf.Clamp(position.x, p.x - half, p.x + half), p.y, Mathf.Clamp(position.z, p.z - half, p.z + half));
            return info;
        }

        internal override void Apply(GraphUpdateObject o)
        {
            if (nodes == null)
            {
                return;
            }
            Vector3 min = o.bounds.min;
            Vector3 max = o.bounds.max;
            float reach = collisionDiameter * nodeSize * 0.5f;
            List<Bounds> obstacles = o.updatePhysics ? Obstacles() : null;
            foreach (GridNode node in nodes)
            {
                Vector3 p = (Vector3)node.position;
                if (o.updatePhysics && p.x >= min.x - reach && p.x <= max.x + reach && p.z >= min.z - reach && p.z <= max.z + reach)
                {
                    node.walkable = !Blocked(node, obstacles);
                }
                if (p.x >= min.x && p.x <= max.x && p.z >= min.z && p.z <= max.z)
                {
                    if (o.modifyWalkability)
                    {
                        node.walkable = o.setWalkability;
                    }
                    node.penalty = (uint)Math.Max(0L, node.penalty + (long)o.addPenalty);
                }
            }
            Connect();
        }

        internal override int FloodFill(int firstArea)
        {
            if (nodes == null)
            {
                return firstArea;
            }
            foreach (GridNode node in nodes)
            {
                node.area = 0;
            }
            int area = firstArea;
            Stack<GridNode> open = new Stack<GridNode>();
            foreach (GridNode seed in nodes)
            {
                if (!seed.walkable || seed.area != 0)
                {
                    continue;
                }
                seed.area = area;
                open.Push(seed);
                while (open.Count > 0)
                {
                    GridNode node = open.Pop();
                    for (int i = 0; i < 8; i++)
                    {
                        GridNode other = node.GetConnection(i) ? nodes[node.index + neighbourOffsets[i]] : null;
                        if (other != null && other.area == 0)
                        {
                            other.area = area;
                            open.Push(other);
                        }
                    }
                }
                area++;
            }
            return area;
        }

        internal override Node[] FindPath(Node startNode, Node endNode)
        {
            GridNode start = startNode as GridNode;
            GridNode end = endNode as GridNode;
            if (nodes == null || start == null || end == null)
            {
                return null;
            }
            int straight = Math.Max(1, (int)Math.Round(nodeSize * Int3.Precision));
            int diagonal = (int)Math.Round(straight * Math.Sqrt(2.0));
            int[] cost = new int[nodes.Length];
            int[] parent = new int[nodes.Length];
            bool[] closed = new bool[nodes.Length];
            Array.Fill(cost, int.MaxValue);
            PriorityQueue<int, int> open = new PriorityQueue<int, int>();
            cost[start.index] = 0;
            parent[start.index] = -1;
            open.Enqueue(start.index, Heuristic(start.index, end.index, straight, diagonal));
            while (open.Count > 0)
            {
                int current = open.Dequeue();
                if (closed[current])
                {
                    continue;
                }
                if (current == end.index)
                {
                    List<Node> chain = new List<Node>();
                    for (int i = current; i != -1; i = parent[i])
                    {
                        chain.Add(nodes[i]);
                    }
                    chain.Reverse();
                    return chain.ToArray();
                }
                closed[current] = true;
                GridNode node = nodes[current];
                for (int i = 0; i < 8; i++)
                {
                    if (!node.GetConnection(i))
                    {
                        continue;
                    }
                    int next = current + neighbourOffsets[i];
                    if (closed[next])
                    {
                        continue;
                    }
                    int g = cost[current] + (i < 4 ? straight : diagonal) + (int)Math.Min(nodes[next].penalty, int.MaxValue / 4);
                    if (g < cost[next])
                    {
                        cost[next] = g;
                        parent[next] = current;
                        open.Enqueue(next, g + Heuristic(next, end.index, straight, diagonal));
                    }
                }
            }
            return null;
        }

        /// <summary>World position of the node in column x, row z.</summary>
        Vector3 NodePosition(int x, int z)
        {
            // Every node gets the height center.y in this stub, so the grid stays flat. The
            // library's grid graph can instead raycast down to place each node on the ground when
            // height testing is on.
            return new Vector3(center.x + (x + 0.5f - width * 0.5f) * nodeSize, center.y, center.z + (z + 0.5f - depth * 0.5f) * nodeSize);
        }

        /// <summary>Octile distance: never more than the real cost, as penalties only add.</summary>
        int Heuristic(int a, int b, int straight, int diagonal)
        {
            int dx = Math.Abs(a % width - b % width);
            int dz = Math.Abs(a / width - b / width);
            return straight * Math.Abs(dx - dz) + diagonal * Math.Min(dx, dz);
        }

        /// <summary>Bounds of the enabled colliders (of active objects, with a size) on layers in collisionMask.</summary>
        List<Bounds> Obstacles()
        {
            List<Bounds> result = new List<Bounds>();
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (c.enabled && ((collisionMask >> c.gameObject.layer) & 1) != 0 && c.bounds.size != Vector3.zero)
                {
                    result.Add(c.bounds);
                }
            }
            return result;
        }

        /// <summary>True when an obstacle overlaps the column above the node.</summary>
        bool Blocked(GridNode node, List<Bounds> obstacles)
        {
            Vector3 p = (Vector3)node.position;
            // This stub tests each collider's axis-aligned bounds box, so a rotated, sloped or
            // hollow collider blocks every node its box covers. The library's grid graph checks a
            // capsule, sphere or ray against the colliders themselves.
            float half = collisionDiameter * nodeSize * 0.5f;
            foreach (Bounds b in obstacles)
            {
                Vector3 min = b.min;
                Vector3 max = b.max;
                if (min.x < p.x + half && max.x > p.x - half && min.z < p.z + half && max.z > p.z - half
                    && min.y < p.y + collisionHeight && max.y > p.y + collisionOffset)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Joins each walkable node to its walkable neighbours; a diagonal needs both straight steps beside it open.</summary>
        void Connect()
        {
            foreach (GridNode node in nodes)
            {
                int x = node.index % width;
                int z = node.index / width;
                int flags = 0;
                for (int i = 0; node.walkable && i < 8; i++)
                {
                    int nx = x + Dx[i];
                    int nz = z + Dz[i];
                    if (nx < 0 || nz < 0 || nx >= width || nz >= depth || !nodes[nz * width + nx].walkable)
                    {
                        continue;
                    }
                    if (i >= 4 && ((flags >> (i - 4)) & 1) == 0)
                    {
                        continue;
                    }
                    if (i >= 4 && ((flags >> ((i - 3) % 4)) & 1) == 0)
                    {
                        continue;
                    }
                    flags |= 1 << i;
                }
                node.connections = flags;
            }
        }
    }
}
