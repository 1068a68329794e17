// Plain stand-in for the Unity engine's Vector3: a 3D point or direction (left-handed, y up, z forward).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 3D vector of floats.
    /// </summary>
    public struct Vector3
    {
        /// <summary>Components.</summary>
        public float x, y, z;

        /// <summary>A vector from its components.</summary>
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>(0, 0, 0).</summary>
        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        /// <summary>(1, 1, 1).</summary>
        public static Vector3 one
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        /// <summary>(0, 0, 1).</summary>
        public static Vector3 forward
        {
            get { return new Vector3(0f, 0f, 1f); }
        }

        /// <summary>(0, 1, 0).</summary>
        public static Vector3 up
        {
            get { return new Vector3(0f, 1f, 0f); }
        }

        /// <summary>(1, 0, 0).</summary>
        public static Vector3 right
        {
            get { return new Vector3(1f, 0f, 0f); }
        }

        /// <summary>Length.</summary>
        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        /// <summary>Length squared.</summary>
        public float sqrMagnitude
        {
            get { return x * x + y * y + z * z; }
        }

        /// <summary>This direction with length 1, or zero when too short to have one.</summary>
        public Vector3 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? this / m : zero;
            }
        }

        /// <summary>Sum of the products of the components.</summary>
        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        /// <summary>Cross product.</summary>
        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        /// <summary>Component-wise product.</summary>
        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        /// <summary>Distance between two points.</summary>
        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        /// <summary>Unsigned angle between two directions in degrees (0 to 180); 0 if either is zero.</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            double d = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
            if (d < 1e-15)
            {
                return 0f;
            }
            double cos = Math.Clamp(Dot(from, to) / d, -1.0, 1.0);
            return (float)(Math.Acos(cos) * (180.0 / Math.PI));
        }

        /// <summary>Interpolates from a to b by t, t clamped to [0, 1].</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        /// <summary>Moves current toward target by at most maxDistanceDelta.</summary>
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDistanceDelta || m == 0f ? target : current + d / m * maxDistanceDelta;
        }

        /// <summary>
        /// Turns current toward target by at most maxRadiansDelta, and moves its length toward target's length
        /// by at most maxMagnitudeDelta. If either is zero, moves current toward target as MoveTowards does.
        /// </summary>
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float cm = current.magnitude, tm = target.magnitude;
            if (cm < 1e-5f || tm < 1e-5f)
            {
                return MoveTowards(current, target, maxMagnitudeDelta);
            }
            Vector3 from = current / cm, to = target / tm;
            double cos = Math.Clamp(Dot(from, to), -1f, 1f);
            double angle = Math.Acos(cos);
            float length = Mathf.MoveTowards(cm, tm, maxMagnitudeDelta);
            if (angle <= maxRadiansDelta)
            {
                return to * length;
            }
            // A unit direction at right angles to from, in the plane toward to.
            Vector3 side = to - from * (float)cos;
            if (side.sqrMagnitude < 1e-12f)
            {
                side = Cross(from, Math.Abs(from.y) < 0.99f ? up : right);
            }
            side = side.normalized;
            double turn = Math.Min(maxRadiansDelta, Math.PI);
            Vector3 dir = from * (float)Math.Cos(turn) + side * (float)Math.Sin(turn);
            return dir * length;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator -(Vector3 a)
        {
            return new Vector3(-a.x, -a.y, -a.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator /(Vector3 a, float d)
        {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }

        /// <summary>True when the two are nearer than 1e-5 to each other.</summary>
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return (a - b).sqrMagnitude < 1e-10f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }
}
