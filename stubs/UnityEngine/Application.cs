// Plain stand-in for the Unity engine's Application: scene loads at frame end, quitting, the data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _pendingLevel;
        private static bool _quitRequested;
        private static bool _quitCancelled;

        /// <summary>
        /// Set by a load; the host sets the first scene's name, as the engine loads the first scene.
        /// </summary>
        public static string loadedLevelName { get; set; } = "";

        public static bool isLoadingLevel
        {
            get { return _pendingLevel != null; }
        }

        /// <summary>
        /// False unless the host or a test sets it (tests set it so that a quit does not end the run).
        /// </summary>
        public static bool isEditor { get; set; }

        public static bool isWebPlayer { get; set; }

        /// <summary>
        /// Stand-in only: true once a quit went through.
        /// </summary>
        public static bool HasQuit { get; private set; }

        private static string _persistentDataPath = DefaultDataPath();

        /// <summary>
        /// The folder for saved data, made when first asked for: the GRAVE_DATA environment variable, else a
        /// folder under the user's application data. The host or a test may point it elsewhere.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set { _persistentDataPath = value; }
        }

        private static string DefaultDataPath()
        {
            string path = Environment.GetEnvironmentVariable("GRAVE_DATA");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "grave-data");
            }
            return path;
        }

        /// <summary>
        /// Loads the scene at the end of this frame.
        /// </summary>
        public static void LoadLevel(string name)
        {
            _pendingLevel = name;
        }

        public static void Quit()
        {
            _quitRequested = true;
        }

        public static void CancelQuit()
        {
            _quitCancelled = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        internal static void EndFrame()
        {
            if (_pendingLevel != null)
            {
                string level = _pendingLevel;
                _pendingLevel = null;
                loadedLevelName = level;
                PlayerLoop.LoadScene(level);
            }
            if (_quitRequested)
            {
                _quitRequested = false;
                _quitCancelled = false;
                PlayerLoop.SendQuit();
                if (!_quitCancelled)
                {
                    HasQuit = true;
                    Debug.Log("Application quit");
                }
            }
        }

        internal static void Reset()
        {
            _pendingLevel = null;
            _quitRequested = _quitCancelled = false;
            HasQuit = false;
            loadedLevelName = "";
        }
    }
}
