// Plain stand-in for the Unity engine: records the GUI text drawn each frame and the clicks to deliver (no Unity counterpart).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// What the GUI drew in the last frame, and clicks queued for the next GUI buttons.
    /// </summary>
    public static class GUIRecorder
    {
        private sealed class QueuedClick
        {
            public string Text;
            public bool SeenFrame;
        }

        private static List<string> _lines = new List<string>();
        private static List<string> _buttons = new List<string>();
        private static readonly List<QueuedClick> _clicks = new List<QueuedClick>();

        /// <summary>
        /// Text of every label, button and box drawn in the last completed frame, in order, then the text
        /// of each enabled GUIText on an active object.
        /// </summary>
        public static List<string> Lines { get; private set; } = new List<string>();

        /// <summary>
        /// Text of every button drawn in the last completed frame, in order.
        /// </summary>
        public static List<string> Buttons { get; private set; } = new List<string>();

        /// <summary>
        /// Queues a click: the next button drawn with this text returns true once. A click that no button
        /// takes by the end of the next frame is dropped.
        /// </summary>
        public static void Click(string text)
        {
            _clicks.Add(new QueuedClick { Text = text });
        }

        /// <summary>
        /// Starts a frame's recording; the player loop calls it before the frame's OnGUI calls.
        /// </summary>
        public static void BeginFrame()
        {
            _lines = new List<string>();
            _buttons = new List<string>();
            foreach (QueuedClick click in _clicks)
            {
                click.SeenFrame = true;
            }
            GUILayout.BeginFrame();
        }

        /// <summary>
        /// Ends a frame's recording: adds the GUITexts, publishes Lines and Buttons, drops stale clicks.
        /// </summary>
        public static void EndFrame()
        {
            foreach (Object found in Object.FindObjectsOfType(typeof(GUIText)))
            {
                GUIText guiText = found as GUIText;
                if (guiText != null && guiText.enabled && guiText.gameObject.activeInHierarchy)
                {
                    Record(guiText.text);
                }
            }
            Lines = _lines;
            Buttons = _buttons;
            _lines = new List<string>();
            _buttons = new List<string>();
            _clicks.RemoveAll(c => c.SeenFrame);
        }

        /// <summary>
        /// Forgets everything: recorded text, queued clicks and the GUI's held state.
        /// </summary>
        public static void Reset()
        {
            _lines = new List<string>();
            _buttons = new List<string>();
            Lines = new List<string>();
            Buttons = new List<string>();
            _clicks.Clear();
            GUI.ResetState();
            GUILayout.ResetState();
            Event.current = null;
        }

        /// <summary>
        /// Records drawn text; blank text is left out.
        /// </summary>
        internal static void Record(string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                _lines.Add(text);
            }
        }

        /// <summary>
        /// Records a drawn label of text or, without text, of a named image shown as "[name]".
        /// </summary>
        internal static void RecordLabel(GUIContent content)
        {
            if (!string.IsNullOrEmpty(content.text))
            {
                Record(content.text);
            }
            else if (content.image != null && !string.IsNullOrEmpty(content.image.name))
            {
                Record("[" + content.image.name + "]");
            }
        }

        /// <summary>
        /// Records a drawn button and tells whether a queued click takes it (consuming the click).
        /// </summary>
        internal static bool RecordButton(GUIContent content)
        {
            string text = ButtonText(content);
            Record(text);
            _buttons.Add(text);
            if (!GUI.enabled)
            {
                return false;
            }
            int index = _clicks.FindIndex(c => c.Text == text);
            if (index < 0)
            {
                return false;
            }
            _clicks.RemoveAt(index);
            return true;
        }

        private static string ButtonText(GUIContent content)
        {
            if (!string.IsNullOrEmpty(content.text) || content.image == null)
            {
                return content.text ?? "";
            }
            return "[" + content.image.name + "]";
        }
    }
}
