// Stand-in for UnityEngine.Debug and Profiler (Unity engine): the log goes to standard output; nothing is drawn
// or profiled.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        /// <summary>
        /// Draws nothing, where Unity shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public sealed class Profiler
    {
        public static string logFile { get; set; }
        public static bool enabled { get; set; }
    }
}
