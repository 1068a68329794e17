// Plain stand-in for the A* pathfinding library's scene component, written from the game's callers.
using Pathfinding;
using UnityEngine;

/// <summary>
/// The scene's pathfinder: holds the graphs, scans them, answers nearest-node queries, applies
/// graph updates at once and searches paths at once (the callback runs before StartPath returns).
/// </summary>
public class AstarPath : MonoBehaviour
{
    /// <summary>The AstarPath of the scene, set in Awake.</summary>
    public static AstarPath active;

    public NavGraph[] graphs = new NavGraph[0];

    /// <summary>Limit of nearest-node queries whose constraint has constrainDistance.</summary>
    public float maxNearestNodeDistance = 100f;

    private void Awake()
    {
        active = this;
        if (graphs != null && graphs.Length > 0)
        {
            Scan();
        }
    }

    /// <summary>Builds every graph's nodes, then numbers the connected areas.</summary>
    public void Scan()
    {
        for (int i = 0; i < graphs.Length; i++)
        {
            graphs[i].graphIndex = i;
            graphs[i].Scan();
        }
        FloodFill();
    }

    /// <summary>The nearest node of any graph, walkable or not.</summary>
    public NNInfo GetNearest(Vector3 position)
    {
        return GetNearest(position, NNConstraint.None);
    }

    /// <summary>The nearest node of any graph that suits the constraint (a null constraint allows any).</summary>
    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        EnsureScanned();
        NNInfo best = new NNInfo(null);
        float bestSq = float.PositiveInfinity;
        foreach (NavGraph graph in graphs)
        {
            NNInfo info = graph.GetNearestForce(position, constraint);
            if (info.node != null)
            {
                float sq = (info.clampedPosition - position).sqrMagnitude;
                if (sq < bestSq)
                {
                    bestSq = sq;
                    best = info;
                }
            }
        }
        return best;
    }

    /// <summary>Rechecks the nodes inside bounds against the scene's colliders.</summary>
    public void UpdateGraphs(Bounds bounds)
    {
        UpdateGraphs(new GraphUpdateObject(bounds));
    }

    /// <summary>Applies the update to every graph, then renumbers the areas.</summary>
    public void UpdateGraphs(GraphUpdateObject ob)
    {
        EnsureScanned();
        foreach (NavGraph graph in graphs)
        {
            graph.Apply(ob);
        }
        FloodFill();
    }

    /// <summary>Searches the path on the active AstarPath and calls its callback.</summary>
    public static void StartPath(Path p)
    {
        AstarPath astar = active != null ? active : null;
        if (astar != null)
        {
            astar.EnsureScanned();
        }
        p.Calculate(astar);
        if (p.callback != null)
        {
            p.callback(p);
        }
    }

    /// <summary>Scans when a graph was added since the last scan.</summary>
    private void EnsureScanned()
    {
        foreach (NavGraph graph in graphs)
        {
            if (!graph.Scanned)
            {
                Scan();
                return;
            }
        }
    }

    private void FloodFill()
    {
        int area = 1;
        foreach (NavGraph graph in graphs)
        {
            area = graph.FloodFill(area);
        }
    }
}
