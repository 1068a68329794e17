// Plain stand-in for the Unity engine's Mathf: float math helpers with Unity's semantics.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float math helpers (angles in degrees unless named otherwise).
    /// </summary>
    public static class Mathf
    {
        /// <summary>The number pi.</summary>
        public const float PI = (float)Math.PI;

        /// <summary>Multiply degrees by this to get radians.</summary>
        public const float Deg2Rad = PI / 180f;

        /// <summary>Sine of an angle in radians.</summary>
        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }

        /// <summary>Tangent of an angle in radians.</summary>
        public static float Tan(float f)
        {
            return (float)Math.Tan(f);
        }

        /// <summary>Absolute value.</summary>
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        /// <summary>The smaller of two floats.</summary>
        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        /// <summary>The smaller of two ints.</summary>
        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        /// <summary>The larger of two floats.</summary>
        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        /// <summary>The larger of two ints.</summary>
        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        /// <summary>Keeps a float between min and max.</summary>
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        /// <summary>Keeps an int between min and max.</summary>
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        /// <summary>Keeps a float between 0 and 1.</summary>
        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        /// <summary>Interpolates from a to b by t, t clamped to [0, 1].</summary>
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        /// <summary>Moves current toward target by at most maxDelta.</summary>
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }

        /// <summary>Nearest int; halves round to the even int, as Unity's does.</summary>
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        /// <summary>Largest int not above f.</summary>
        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        /// <summary>Smallest int not below f.</summary>
        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }
    }
}
