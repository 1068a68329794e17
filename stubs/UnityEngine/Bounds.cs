// Plain stand-in for the Unity engine's Bounds: an axis-aligned box.
using System;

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

        /// <summary>True when the ray meets the box.</summary>
        public bool IntersectRay(Ray ray)
        {
            float distance;
            return IntersectRay(ray, out distance);
        }

        /// <summary>
        /// True when the ray meets the box; distance is how far along the ray it enters the box,
        /// negative when the ray starts inside. With Ray(a, b - a), the segment a-b meets the box when
        /// this is true and distance &lt;= (b - a).magnitude.
        /// </summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
            double enter = double.NegativeInfinity, exit = double.PositiveInfinity;
            if (!Slab(o.x, d.x, lo.x, hi.x, ref enter, ref exit) || !Slab(o.y, d.y, lo.y, hi.y, ref enter, ref exit)
                || !Slab(o.z, d.z, lo.z, hi.z, ref enter, ref exit) || exit < 0.0)
            {
                distance = 0f;
                return false;
            }
            distance = (float)enter;
            return true;
        }

        /// <summary>Narrows [enter, exit] to where the ray is between lo and hi on one axis.</summary>
        private static bool Slab(float o, float d, float lo, float hi, ref double enter, ref double exit)
        {
            if (Math.Abs(d) < 1e-12f)
            {
                return o >= lo && o <= hi;
            }
            double t0 = (lo - o) / (double)d, t1 = (hi - o) / (double)d;
            if (t0 > t1)
            {
                (t0, t1) = (t1, t0);
            }
            enter = Math.Max(enter, t0);
            exit = Math.Min(exit, t1);
            return enter <= exit;
        }

        public override string ToString()
        {
            return "Center: " + center + ", Extents: " + extents;
        }
    }
}
