// Plain stand-in for the Unity engine's GUIStyle: the look of a GUI element, held and never drawn.
namespace UnityEngine
{
    /// <summary>
    /// Where text sits inside its rectangle.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight,
    }

    /// <summary>
    /// Bold and italic settings of a font.
    /// </summary>
    public enum FontStyle
    {
        Normal,
    }

    /// <summary>
    /// What happens to text larger than its rectangle.
    /// </summary>
    public enum TextClipping
    {
        Overflow,
    }

    /// <summary>
    /// Edge sizes of a rectangle: padding, margins, borders.
    /// </summary>
    public class RectOffset
    {
        public int left { get; set; }

        public int right { get; set; }

        public int top { get; set; }

        public int bottom { get; set; }

        public int horizontal
        {
            get { return left + right; }
        }

        public int vertical
        {
            get { return top + bottom; }
        }

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        internal RectOffset Copy()
        {
            return new RectOffset(left, right, top, bottom);
        }
    }

    /// <summary>
    /// The look of a style in one state (normal, hover...): background image and text colour.
    /// </summary>
    public class GUIStyleState
    {
        public Texture2D background { get; set; }

        public Color textColor { get; set; } = Color.black;

        internal GUIStyleState Copy()
        {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }

    /// <summary>
    /// The look of a GUI element. A string converts to the current skin's style of that name, as in
    /// <c>new GUIStyle("button")</c>.
    /// </summary>
    public class GUIStyle
    {
        /// <summary>
        /// A style with no look at all.
        /// </summary>
        public static GUIStyle none
        {
            get { return new GUIStyle(); }
        }

        public string name { get; set; } = "";

        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public Font font { get; set; }

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }

        public TextAnchor alignment { get; set; }

        public bool wordWrap { get; set; }

        public TextClipping clipping { get; set; }

        public RectOffset padding { get; set; } = new RectOffset();

        public RectOffset margin { get; set; } = new RectOffset();

        public float fixedWidth { get; set; }

        public float fixedHeight { get; set; }

        public GUIStyle()
        {
        }

        /// <summary>
        /// A copy of another style; its state and offsets are copied, not shared.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null)
            {
                return;
            }
            name = other.name;
            normal = other.normal.Copy();
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            clipping = other.clipping;
            padding = other.padding.Copy();
            margin = other.margin.Copy();
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
        }

        /// <summary>
        /// The current skin's style of this name.
        /// </summary>
        public static implicit operator GUIStyle(string str)
        {
            return GUI.skin.GetStyle(str);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
