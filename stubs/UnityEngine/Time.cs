// Plain stand-in for the Unity engine's Time: advanced by the player loop.
namespace UnityEngine
{
    public static class Time
    {
        private static float _levelLoadedAt;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        /// <summary>
        /// Advances only by the frame times passed to Advance, unlike Unity, where it follows the
        /// real clock.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }

        public static float timeSinceLevelLoad
        {
            get { return time - _levelLoadedAt; }
        }

        internal static void Advance(float frameTime)
        {
            deltaTime = frameTime * timeScale;
            time += deltaTime;
            realtimeSinceStartup += frameTime;
            frameCount++;
        }

        internal static void LevelLoaded()
        {
            _levelLoadedAt = time;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = _levelLoadedAt = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
