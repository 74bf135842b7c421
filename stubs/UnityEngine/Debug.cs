// Stand-in for the Unity engine's Debug (not the engine): log lines go to Engine.Report.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Report(Text(message));
        public static void LogWarning(object message) => Engine.Report("Warning: " + Text(message));
        public static void LogError(object message) => Engine.Report("Error: " + Text(message));

        private static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}
