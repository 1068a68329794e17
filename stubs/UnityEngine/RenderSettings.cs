// Plain stand-in for the Unity engine's RenderSettings: fog, ambient light and skybox held for the scene.

namespace UnityEngine
{
    public enum FogMode
    {
        ExponentialSquared = 3
    }

    /// <summary>
    /// Scene-wide render values, held and read back.
    /// </summary>
    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
        public static float fogDensity;
        public static FogMode fogMode;
        public static Color ambientLight;

        /// <summary>
        /// The sky material: a blank one until set.
        /// </summary>
        public static Material skybox;

        static RenderSettings()
        {
            Reset();
        }

        /// <summary>
        /// Stand-in only: back to the defaults (PlayerLoop.Reset).
        /// </summary>
        internal static void Reset()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f;
            fogMode = FogMode.ExponentialSquared;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            skybox = new Material(Shader.Find("RenderFX/Skybox")) { name = "Skybox" };
        }
    }
}
