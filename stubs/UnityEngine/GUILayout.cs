// Plain stand-in for the Unity engine's automatic GUI layout: text is recorded, sizes are roughly estimated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A size hint given to a layout control (GUILayout.Width and the like).
    /// </summary>
    public sealed class GUILayoutOption
    {
        internal enum Kind
        {
            Width,
            Height,
            MaxWidth,
        }

        internal readonly Kind kind;
        internal readonly float value;

        internal GUILayoutOption(Kind kind, float value)
        {
            this.kind = kind;
            this.value = value;
        }
    }

    /// <summary>
    /// Rectangles of laid-out controls.
    /// </summary>
    public static class GUILayoutUtility
    {
        /// <summary>
        /// The estimated size of the last control or group laid out, placed at the origin.
        /// </summary>
        public static Rect GetLastRect()
        {
            return GUILayout.LastRect;
        }
    }

    /// <summary>
    /// Controls placed one after another in areas, rows and columns. Labels and buttons record their
    /// text with GUIRecorder; buttons return true when a queued click names them. Sizes are estimated
    /// from text, font size, images, padding and margins only so that a scroll view can clamp its
    /// position to its content as Unity does (using the content measured in the previous frame).
    /// </summary>
    public static class GUILayout
    {
        private enum Kind
        {
            Area,
            Horizontal,
            Vertical,
            ScrollView,
        }

        private sealed class Group
        {
            public Kind Kind;
            public GUIStyle Style;
            public GUILayoutOption[] Options;
            public float Width;
            public float Height;
            public float ViewWidth;
            public float ViewHeight;
            public bool Closed;
        }

        private const float DefaultFontSize = 14f;

        private static readonly List<Group> _groups = new List<Group>();
        private static List<Group> _scrollViews = new List<Group>();
        private static List<Group> _lastScrollViews = new List<Group>();

        internal static Rect LastRect { get; private set; }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.Width, width);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.Height, height);
        }

        public static GUILayoutOption MaxWidth(float maxWidth)
        {
            return new GUILayoutOption(GUILayoutOption.Kind.MaxWidth, maxWidth);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Label(new GUIContent(text), style, options);
        }

        public static void Label(Texture image, params GUILayoutOption[] options)
        {
            Label(new GUIContent(image), GUI.skin.label, options);
        }

        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options)
        {
            Label(new GUIContent(image), style, options);
        }

        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIRecorder.RecordLabel(content);
            Place(Measure(content, style, options));
        }

        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options)
        {
            return Button(new GUIContent(image), style, options);
        }

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            bool clicked = GUIRecorder.RecordButton(content);
            Place(Measure(content, style, options));
            return clicked;
        }

        /// <summary>
        /// Leaves a gap of this many pixels along the current row or column.
        /// </summary>
        public static void Space(float pixels)
        {
            Group parent = Top();
            if (parent != null && parent.Kind == Kind.Horizontal)
            {
                Place(pixels, 0f);
            }
            else
            {
                Place(0f, pixels);
            }
        }

        /// <summary>
        /// Takes up the free space: nothing to estimate.
        /// </summary>
        public static void FlexibleSpace()
        {
        }

        /// <summary>
        /// Starts a fixed area of the screen; pair with EndArea.
        /// </summary>
        public static void BeginArea(Rect screenRect)
        {
            _groups.Add(new Group
            {
                Kind = Kind.Area,
                Style = GUIStyle.none,
                ViewWidth = screenRect.width,
                ViewHeight = screenRect.height,
            });
        }

        public static void EndArea()
        {
            End(Kind.Area);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            Begin(Kind.Horizontal, GUIStyle.none, options);
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            Begin(Kind.Horizontal, style, options);
        }

        public static void BeginHorizontal(Texture image, GUIStyle style, params GUILayoutOption[] options)
        {
            Begin(Kind.Horizontal, style, options);
        }

        public static void EndHorizontal()
        {
            End(Kind.Horizontal);
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
            Begin(Kind.Vertical, GUIStyle.none, options);
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            Begin(Kind.Vertical, style, options);
        }

        public static void EndVertical()
        {
            End(Kind.Vertical);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return BeginScrollView(scrollPosition, false, false, options);
        }

        /// <summary>
        /// Starts a scrolled view; pair with EndScrollView. Returns the position clamped to the content
        /// measured in the previous frame (unclamped until a frame has measured it).
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal,
            bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            Group area = _groups.FindLast(g => g.Kind == Kind.Area);
            Group view = new Group
            {
                Kind = Kind.ScrollView,
                Style = GUIStyle.none,
                Options = options,
                ViewWidth = Option(options, GUILayoutOption.Kind.Width, area != null ? area.ViewWidth : Screen.width),
                ViewHeight = Option(options, GUILayoutOption.Kind.Height, area != null ? area.ViewHeight : Screen.height),
            };
            int index = _scrollViews.Count;
            _scrollViews.Add(view);
            _groups.Add(view);
            if (index < _lastScrollViews.Count && _lastScrollViews[index].Closed)
            {
                Group last = _lastScrollViews[index];
                scrollPosition.x = Math.Clamp(scrollPosition.x, 0f, Math.Max(0f, last.Width - view.ViewWidth));
                scrollPosition.y = Math.Clamp(scrollPosition.y, 0f, Math.Max(0f, last.Height - view.ViewHeight));
            }
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            End(Kind.ScrollView);
        }

        /// <summary>
        /// Starts a frame: groups left open by a failed OnGUI are dropped, and the scroll views measured
        /// in the frame before become the ones to clamp against.
        /// </summary>
        internal static void BeginFrame()
        {
            _groups.Clear();
            _lastScrollViews = _scrollViews;
            _scrollViews = new List<Group>();
            GUI.BeginFrame();
        }

        internal static void ResetState()
        {
            _groups.Clear();
            _scrollViews = new List<Group>();
            _lastScrollViews = new List<Group>();
            LastRect = new Rect(0f, 0f, 0f, 0f);
        }

        private static Group Top()
        {
            return _groups.Count > 0 ? _groups[_groups.Count - 1] : null;
        }

        private static void Begin(Kind kind, GUIStyle style, GUILayoutOption[] options)
        {
            _groups.Add(new Group { Kind = kind, Style = style ?? GUIStyle.none, Options = options });
        }

        /// <summary>
        /// Closes the innermost open group of this kind and any left open inside it.
        /// </summary>
        private static void End(Kind kind)
        {
            if (!_groups.Exists(g => g.Kind == kind))
            {
                return;
            }
            Group closed;
            do
            {
                closed = _groups[_groups.Count - 1];
                _groups.RemoveAt(_groups.Count - 1);
                closed.Closed = true;
                if (closed.Kind == Kind.ScrollView)
                {
                    Place(Option(closed.Options, GUILayoutOption.Kind.Width, 0f),
                        Option(closed.Options, GUILayoutOption.Kind.Height, 0f));
                }
                else if (closed.Kind != Kind.Area)
                {
                    GUIStyle style = closed.Style;
                    float width = Fixed(closed.Width + style.padding.horizontal, style.fixedWidth, closed.Options, GUILayoutOption.Kind.Width);
                    float height = Fixed(closed.Height + style.padding.vertical, style.fixedHeight, closed.Options, GUILayoutOption.Kind.Height);
                    width = Math.Min(width, Option(closed.Options, GUILayoutOption.Kind.MaxWidth, float.MaxValue));
                    Place(width + style.margin.horizontal, height + style.margin.vertical);
                }
            }
            while (closed.Kind != kind);
        }

        /// <summary>
        /// Estimated size of a control with its margins: text about half its font size wide per character
        /// and 1.2 times its font size high per line (wrapped lines counted when word wrap is on), or the
        /// image's size.
        /// </summary>
        private static Vector2 Measure(GUIContent content, GUIStyle style, GUILayoutOption[] options)
        {
            style = style ?? GUIStyle.none;
            float width;
            float height;
            if (string.IsNullOrEmpty(content.text) && content.image != null)
            {
                width = content.image.width;
                height = content.image.height;
            }
            else
            {
                float fontSize = style.fontSize > 0 ? style.fontSize : DefaultFontSize;
                float limit = Option(options, GUILayoutOption.Kind.Width,
                    style.fixedWidth > 0f ? style.fixedWidth : Option(options, GUILayoutOption.Kind.MaxWidth, 0f));
                limit -= style.padding.horizontal;
                int lines = 0;
                width = 0f;
                foreach (string line in (content.text ?? "").Split('\n'))
                {
                    float lineWidth = line.Length * fontSize * 0.5f;
                    width = Math.Max(width, lineWidth);
                    lines += style.wordWrap && limit > 0f && lineWidth > limit ? (int)Math.Ceiling(lineWidth / limit) : 1;
                }
                height = lines * fontSize * 1.2f;
            }
            width = Fixed(width + style.padding.horizontal, style.fixedWidth, options, GUILayoutOption.Kind.Width);
            width = Math.Min(width, Option(options, GUILayoutOption.Kind.MaxWidth, float.MaxValue));
            height = Fixed(height + style.padding.vertical, style.fixedHeight, options, GUILayoutOption.Kind.Height);
            return new Vector2(width + style.margin.horizontal, height + style.margin.vertical);
        }

        private static float Fixed(float measured, float styleFixed, GUILayoutOption[] options, GUILayoutOption.Kind kind)
        {
            return Option(options, kind, styleFixed > 0f ? styleFixed : measured);
        }

        private static float Option(GUILayoutOption[] options, GUILayoutOption.Kind kind, float otherwise)
        {
            if (options != null)
            {
                foreach (GUILayoutOption option in options)
                {
                    if (option != null && option.kind == kind)
                    {
                        otherwise = option.value;
                    }
                }
            }
            return otherwise;
        }

        private static void Place(Vector2 size)
        {
            Place(size.x, size.y);
        }

        /// <summary>
        /// Adds a laid-out size to the innermost group: along a row it adds width, down a column height.
        /// </summary>
        private static void Place(float width, float height)
        {
            LastRect = new Rect(0f, 0f, width, height);
            Group parent = Top();
            if (parent == null)
            {
                return;
            }
            if (parent.Kind == Kind.Horizontal)
            {
                parent.Width += width;
                parent.Height = Math.Max(parent.Height, height);
            }
            else
            {
                parent.Height += height;
                parent.Width = Math.Max(parent.Width, width);
            }
        }
    }
}
