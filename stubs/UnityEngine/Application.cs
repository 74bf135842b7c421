// Stand-in for the Unity engine's Application (not the engine): data folder from CLICKERFISHING_DATA, version, OpenURL to the log.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        Spanish = 34
    }

    public static class Application
    {
        /// <summary>The folder named by CLICKERFISHING_DATA (created if missing), else ~/.clickerfishing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("CLICKERFISHING_DATA");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".clickerfishing");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Fixed here; in Unity, version comes from the player settings and systemLanguage reports
        /// the device's language.
        /// </summary>
        public static string version => "1.0";
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static void OpenURL(string url) => Engine.Report("OpenURL: " + url);
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public const int DefaultWidth = 1080;
        public const int DefaultHeight = 1920;

        /// <summary>
        /// Settable here; in Unity these are read-only and report the real screen.
        /// </summary>
        public static int width { get; set; } = DefaultWidth;
        public static int height { get; set; } = DefaultHeight;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        internal static void Reset()
        {
            width = DefaultWidth;
            height = DefaultHeight;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
