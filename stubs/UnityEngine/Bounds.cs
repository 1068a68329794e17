// Plain stand-in for the Unity engine's Bounds: an axis-aligned box.
namespace UnityEngine
{
    /// <summary>
    /// An axis-aligned box by its center and size.
    /// </summary>
    public struct Bounds
    {
        /// <summary>A box from its center and its full size.</summary>
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        /// <summary>Middle of the box.</summary>
        public Vector3 center { get; set; }

        /// <summary>Half the size.</summary>
        public Vector3 extents { get; set; }

        /// <summary>Full size.</summary>
        public Vector3 size
        {
            get { return extents * 2f; }
            set { extents = value * 0.5f; }
        }

        /// <summary>Lowest corner.</summary>
        public Vector3 min
        {
            get { return center - extents; }
        }

        /// <summary>Highest corner.</summary>
        public Vector3 max
        {
            get { return center + extents; }
        }

        /// <summary>True when the point is inside or on the box.</summary>
        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        /// <summary>True when the two boxes overlap or touch.</summary>
        public bool Intersects(Bounds other)
        {
            Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
            return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
        }

        public override string ToString()
        {
            return "Center: " + center + ", Extents: " + extents;
        }
    }
}
