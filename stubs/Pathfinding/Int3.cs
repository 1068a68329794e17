// Plain stand-in for the A* pathfinding library's integer point, written from the game's callers.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// A point in whole hundredths of a unit, the way the library stores node positions
    /// (SecretTreasure divides position.y by 100 to get units back).
    /// </summary>
    public struct Int3
    {
        /// <summary>Integer steps in one world unit.</summary>
        public const int Precision = 100;

        public int x;
        public int y;
        public int z;

        public Int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>The world position scaled by Precision and rounded.</summary>
        public static implicit operator Int3(Vector3 v)
        {
            return new Int3((int)System.Math.Round(v.x * Precision), (int)System.Math.Round(v.y * Precision), (int)System.Math.Round(v.z * Precision));
        }

        /// <summary>Back to world units.</summary>
        public static implicit operator Vector3(Int3 p)
        {
            return new Vector3(p.x / (float)Precision, p.y / (float)Precision, p.z / (float)Precision);
        }

        public static bool operator ==(Int3 a, Int3 b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Int3 a, Int3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Int3 other && this == other;
        }

        public override int GetHashCode()
        {
            return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }
}
