// Plain stand-in for the A* pathfinding library's nearest-node constraint, written from the game's callers.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Which nodes a nearest-node query may return.
    /// </summary>
    public class NNConstraint
    {
        /// <summary>When set, only nodes whose walkable equals walkable are suitable.</summary>
        public bool constrainWalkability = true;
        public bool walkable = true;

        /// <summary>When set (and area is not negative), only nodes of that area are suitable.</summary>
        public bool constrainArea;
        public int area = -1;

        /// <summary>When set, nodes farther than AstarPath.maxNearestNodeDistance are not returned.</summary>
        public bool constrainDistance = true;

        /// <summary>Walkable nodes within the distance limit.</summary>
        public static NNConstraint Default
        {
            get { return new NNConstraint(); }
        }

        /// <summary>Any node at any distance.</summary>
        public static NNConstraint None
        {
            get { return new NNConstraint { constrainWalkability = false, constrainDistance = false }; }
        }

        /// <summary>True when the node meets the walkability and area conditions.</summary>
        public virtual bool Suitable(Node node)
        {
            if (constrainWalkability && node.walkable != walkable)
            {
                return false;
            }
            return !constrainArea || area < 0 || node.area == area;
        }
    }

    /// <summary>
    /// The answer of a nearest-node query: the node (null if none was suitable) and the point on it nearest the query.
    /// </summary>
    public struct NNInfo
    {
        public Node node;
        public Vector3 clampedPosition;

        public NNInfo(Node node)
        {
            this.node = node;
            clampedPosition = node != null ? (Vector3)node.position : Vector3.zero;
        }

        public static explicit operator Node(NNInfo info)
        {
            return info.node;
        }
    }
}
