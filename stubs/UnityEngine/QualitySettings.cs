// Plain stand-in for the Unity engine's QualitySettings: a list of level names and the current level, kept in PlayerPrefs.

namespace UnityEngine
{
    /// <summary>
    /// Quality levels by index; Unity's default names.
    /// </summary>
    public static class QualitySettings
    {
        private static readonly string[] _names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        private static int _level = -1;

        /// <summary>
        /// Stand-in only: the level at start when none is kept.
        /// </summary>
        public const int DefaultLevel = 3;

        public static string[] names
        {
            get { return (string[])_names.Clone(); }
        }

        /// <summary>
        /// The level the engine kept for the next launch, read at the start (the first call).
        /// </summary>
        public static int GetQualityLevel()
        {
            if (_level < 0)
            {
                _level = PlayerPrefs.GetInt("UnityGraphicsQuality", DefaultLevel);
            }
            return _level;
        }

        /// <summary>
        /// Sets the level, kept within the list, and keeps it in PlayerPrefs for the next launch, as the engine does.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            _level = Mathf.Clamp(index, 0, _names.Length - 1);
            PlayerPrefs.SetInt("UnityGraphicsQuality", _level);
        }

        /// <summary>
        /// Stand-in only: a new launch, which reads the kept level again (PlayerLoop.Reset).
        /// </summary>
        internal static void Reset()
        {
            _level = -1;
        }
    }
}
