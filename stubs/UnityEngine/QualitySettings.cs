// Plain stand-in for the Unity engine's QualitySettings: a list of level names and the current level, kept in PlayerPrefs.

namespace UnityEngine
{
    /// <summary>
    /// Quality levels by index; Unity's default names.
    /// </summary>
    public static class QualitySettings
    {
        private static readonly string[] _names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

        /// <summary>
        /// Stand-in only: the level at start when none is kept.
        /// </summary>
        public const int DefaultLevel = 3;

        public static string[] names
        {
            get { return (string[])_names.Clone(); }
        }

        /// <summary>
        /// The level kept in PlayerPrefs, so that it outlives a launch as the engine's does.
        /// </summary>
        public static int GetQualityLevel()
        {
            return PlayerPrefs.GetInt("UnityGraphicsQuality", DefaultLevel);
        }

        /// <summary>
        /// Sets the level, kept within the list, and keeps it in PlayerPrefs for the next launch, as the engine does.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            PlayerPrefs.SetInt("UnityGraphicsQuality", Mathf.Clamp(index, 0, _names.Length - 1));
        }
    }
}
