// Plain stand-in for the Unity engine's immediate-mode GUI: nothing is drawn, text is recorded.
namespace UnityEngine
{
    /// <summary>
    /// How a texture fits the rectangle it is drawn in.
    /// </summary>
    public enum ScaleMode
    {
        StretchToFill,
        ScaleToFit,
    }

    /// <summary>
    /// Controls placed by rectangle. Labels record their text with GUIRecorder. Colour, depth, skin and
    /// matrix are held.
    /// </summary>
    public static class GUI
    {
        private static GUISkin _defaultSkin;
        private static GUISkin _skin;
        private static int _groupDepth;

        /// <summary>
        /// Tint of everything drawn.
        /// </summary>
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Drawing order of the current script's GUI (lower is on top).
        /// </summary>
        public static int depth { get; set; }

        /// <summary>
        /// Whether controls react to input; a disabled button takes no click.
        /// </summary>
        public static bool enabled { get; set; } = true;

        /// <summary>
        /// Transform of everything drawn.
        /// </summary>
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>
        /// The skin in use; setting null restores the default skin.
        /// </summary>
        public static GUISkin skin
        {
            get
            {
                if (_skin == null)
                {
                    if (_defaultSkin == null)
                    {
                        _defaultSkin = new GUISkin { name = "GameSkin" };
                    }
                    _skin = _defaultSkin;
                }
                return _skin;
            }
            set { _skin = value; }
        }

        public static void Label(Rect position, Texture image, GUIStyle style)
        {
            Label(position, new GUIContent(image), style);
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            GUIRecorder.RecordLabel(content);
        }

        /// <summary>
        /// Draws a texture: nothing to record.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill,
            bool alphaBlend = true, float imageAspect = 0f)
        {
        }

        /// <summary>
        /// Draws part of a texture: nothing to record.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend = true)
        {
        }

        /// <summary>
        /// Starts a clipping group; pair with EndGroup.
        /// </summary>
        public static void BeginGroup(Rect position)
        {
            _groupDepth++;
        }

        public static void EndGroup()
        {
            if (_groupDepth > 0)
            {
                _groupDepth--;
            }
        }

        /// <summary>
        /// Starts a frame: groups left open by a failed OnGUI are closed.
        /// </summary>
        internal static void BeginFrame()
        {
            _groupDepth = 0;
        }

        /// <summary>
        /// Restores colour, depth, enabled, matrix and skin to their defaults.
        /// </summary>
        internal static void ResetState()
        {
            color = Color.white;
            depth = 0;
            enabled = true;
            matrix = Matrix4x4.identity;
            _skin = null;
            _defaultSkin = null;
            _groupDepth = 0;
        }
    }
}
