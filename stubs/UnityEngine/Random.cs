// Plain stand-in for the Unity engine's Random: a System.Random that tests may seed.
namespace UnityEngine
{
    /// <summary>
    /// Random numbers for the game, from one shared generator.
    /// </summary>
    public static class Random
    {
        private static System.Random _rng = new System.Random();

        /// <summary>Restarts the generator from a seed, so a run can be repeated.</summary>
        public static void InitState(int seed)
        {
            _rng = new System.Random(seed);
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (float)(_rng.Next() / (double)(int.MaxValue - 1)); }
        }

        /// <summary>An int from min up to max, max excluded; min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return _rng.Next(min, max);
            }
            return min > max ? min - _rng.Next(0, min - max) : min;
        }

        /// <summary>A float from min to max, both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
