// Plain stand-in for the Unity engine's Input: buttons, keys and axes set by the host or a test.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        F1,
        F11
    }

    public static class Input
    {
        private static readonly HashSet<string> _held = new HashSet<string>();
        private static readonly HashSet<string> _down = new HashSet<string>();
        private static readonly HashSet<string> _up = new HashSet<string>();
        private static readonly HashSet<string> _once = new HashSet<string>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static bool _reset;

        /// <summary>
        /// Stand-in only: presses a button or key for the next frame.
        /// </summary>
        public static void Press(string name)
        {
            Hold(name);
            _once.Add(name);
        }

        /// <summary>
        /// Stand-in only: holds a button or key down until Release.
        /// </summary>
        public static void Hold(string name)
        {
            if (_held.Add(name))
            {
                _down.Add(name);
            }
        }

        public static void Release(string name)
        {
            if (_held.Remove(name))
            {
                _up.Add(name);
            }
        }

        /// <summary>
        /// Stand-in only: holds an axis at a value (0 lets it go).
        /// </summary>
        public static void SetAxis(string name, float value)
        {
            _axes[name] = value;
        }

        public static bool GetButton(string buttonName)
        {
            return !_reset && _held.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return !_reset && _down.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return !_reset && _up.Contains(buttonName);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return GetButtonDown(key.ToString());
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetButtonDown("Mouse" + button);
        }

        public static float GetAxis(string axisName)
        {
            return GetAxisRaw(axisName);
        }

        public static float GetAxisRaw(string axisName)
        {
            float value;
            return !_reset && _axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool anyKey
        {
            get
            {
                return !_reset && _held.Count > 0;
            }
        }

        public static bool anyKeyDown
        {
            get { return !_reset && _down.Count > 0; }
        }

        /// <summary>
        /// Every axis and button reads as zero for the rest of this frame.
        /// </summary>
        public static void ResetInputAxes()
        {
            _reset = true;
        }

        internal static void EndFrame()
        {
            _reset = false;
            _down.Clear();
            _up.Clear();
            foreach (string name in _once)
            {
                Release(name);
            }
            _once.Clear();
        }

        internal static void Reset()
        {
            _held.Clear();
            _down.Clear();
            _up.Clear();
            _once.Clear();
            _axes.Clear();
            _reset = false;
        }
    }
}
