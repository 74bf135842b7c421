// Stand-in for the Unity engine's Debug (not the engine): log lines go to Engine.Report.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Report(Text(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Engine.Report("Warning: " + Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Engine.Report("Error: " + Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Engine.ReportException("LogException", exception);

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        private static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}
