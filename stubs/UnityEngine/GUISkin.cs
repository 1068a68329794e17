// Plain stand-in for the Unity engine's GUISkin: a set of named GUI styles, never drawn.
namespace UnityEngine
{
    /// <summary>
    /// The styles GUI controls use by default, found by name with GetStyle.
    /// </summary>
    public class GUISkin : Object
    {
        public GUIStyle box { get; set; } = MakeStyle("box", 6, 4, TextAnchor.UpperCenter);

        public GUIStyle button { get; set; } = MakeStyle("button", 6, 4, TextAnchor.MiddleCenter);

        public GUIStyle label { get; set; } = MakeStyle("label", 3, 4, TextAnchor.UpperLeft);

        public GUIStyle window { get; set; } = MakeStyle("window", 8, 0, TextAnchor.UpperCenter);

        public GUIStyle scrollView { get; set; } = MakeStyle("scrollview", 0, 0, TextAnchor.UpperLeft);

        /// <summary>
        /// Styles of the skin's own beyond the built-in ones.
        /// </summary>
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

        /// <summary>
        /// The style of this name (case ignored), or null.
        /// </summary>
        public GUIStyle FindStyle(string styleName)
        {
            foreach (GUIStyle style in new[] { box, button, label, window, scrollView })
            {
                if (Matches(style, styleName))
                {
                    return style;
                }
            }
            foreach (GUIStyle style in customStyles)
            {
                if (Matches(style, styleName))
                {
                    return style;
                }
            }
            return null;
        }

        /// <summary>
        /// The style of this name; a missing one logs a warning and gives an empty style.
        /// </summary>
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style = FindStyle(styleName);
            if (style == null)
            {
                Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
                return new GUIStyle { name = styleName };
            }
            return style;
        }

        private static bool Matches(GUIStyle style, string styleName)
        {
            return style != null && string.Equals(style.name, styleName, System.StringComparison.OrdinalIgnoreCase);
        }

        private static GUIStyle MakeStyle(string name, int padding, int margin, TextAnchor alignment)
        {
            GUIStyle style = new GUIStyle();
            style.name = name;
            style.padding = new RectOffset(padding, padding, padding / 2, padding / 2);
            style.margin = new RectOffset(margin, margin, margin, margin);
            style.alignment = alignment;
            style.normal.textColor = Color.white;
            return style;
        }
    }
}
