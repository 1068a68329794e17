// Plain stand-in for the Unity engine's Screen: the desktop size is a setting, the window size follows SetResolution.
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Stand-in only: the desktop's size (GRAVE_DESKTOP, e.g. "1280x1024", else 1280x1024).
        /// </summary>
        public static Resolution Desktop = DefaultDesktop();

        public static int width { get; private set; } = Desktop.width;

        public static int height { get; private set; } = Desktop.height;

        public static bool fullScreen { get; set; } = true;

        public static bool showCursor { get; set; } = true;

        /// <summary>
        /// The monitor's mode: the desktop size.
        /// </summary>
        public static Resolution currentResolution
        {
            get { return Desktop; }
        }

        /// <summary>
        /// The common modes that fit the desktop, smallest first.
        /// </summary>
        public static Resolution[] resolutions
        {
            get
            {
                int[][] sizes = { new[] { 640, 480 }, new[] { 800, 600 }, new[] { 1024, 768 }, new[] { 1280, 720 }, new[] { 1280, 1024 }, new[] { 1920, 1080 } };
                return Array.ConvertAll(Array.FindAll(sizes, s => s[0] <= Desktop.width && s[1] <= Desktop.height),
                    s => new Resolution { width = s[0], height = s[1], refreshRate = Desktop.refreshRate });
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        private static Resolution DefaultDesktop()
        {
            string setting = Environment.GetEnvironmentVariable("GRAVE_DESKTOP") ?? "1280x1024";
            string[] parts = setting.Split('x');
            return new Resolution { width = int.Parse(parts[0]), height = int.Parse(parts[1]), refreshRate = 60 };
        }

        internal static void Reset()
        {
            Desktop = DefaultDesktop();
            width = Desktop.width;
            height = Desktop.height;
            fullScreen = true;
            showCursor = true;
        }
    }
}
