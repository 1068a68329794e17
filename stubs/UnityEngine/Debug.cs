// Plain stand-in for the Unity engine's Debug: log lines go to a list and an event the host prints.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Stand-in only: raised with every log line.
        /// </summary>
        public static event Action<string> Logged;

        /// <summary>
        /// Stand-in only: every log line so far.
        /// </summary>
        public static readonly List<string> Lines = new List<string>();

        private static void Write(string line)
        {
            Lines.Add(line);
            Logged?.Invoke(line);
        }

        public static void Log(object message)
        {
            Write("Log: " + message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: " + exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
}
