// Stand-in for UnityEngine.Debug (Unity engine): logs to the console (Log to stdout, warnings and errors to stderr).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Always false here, unlike Unity, which gives true in the Editor.
        /// </summary>
        public static bool isDebugBuild => false;
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => Console.Out.WriteLine(Format(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + Format(message));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Format(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);

        /// <summary>
        /// Draws nothing, unlike Unity, which draws the line in the Scene view; DrawRay does the
        /// same.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        private static string Format(object message) => message == null ? "Null" : message.ToString();
    }
}
