// Plain stand-in for the Unity engine's QualitySettings: a list of level names and the current level.

namespace UnityEngine
{
    /// <summary>
    /// Quality levels by index; Unity's default names.
    /// </summary>
    public static class QualitySettings
    {
        private static readonly string[] _names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        private static int _level = DefaultLevel;

        /// <summary>
        /// Stand-in only: the level at start.
        /// </summary>
        public const int DefaultLevel = 3;

        public static string[] names
        {
            get { return (string[])_names.Clone(); }
        }

        public static int GetQualityLevel()
        {
            return _level;
        }

        /// <summary>
        /// Sets the level, kept within the list.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            _level = Mathf.Clamp(index, 0, _names.Length - 1);
        }

        /// <summary>
        /// Stand-in only: back to the default level (PlayerLoop.Reset).
        /// </summary>
        internal static void Reset()
        {
            _level = DefaultLevel;
        }
    }
}
