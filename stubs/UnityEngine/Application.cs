// Stand-in for the Unity engine's Application (not the engine): data folder from CLICKERFISHING_DATA, version, OpenURL to the log.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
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

        public static string dataPath => AppContext.BaseDirectory;
        public static string version => "1.0";
        public static string productName => "ClickerFishing";
        public static string identifier => "com.clickerfishing.game";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) => Engine.Report("OpenURL: " + url);

        public static void Quit() => Engine.Report("Application.Quit");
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

        public static int width { get; set; } = DefaultWidth;
        public static int height { get; set; } = DefaultHeight;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static float dpi => 420f;

        internal static void Reset()
        {
            width = DefaultWidth;
            height = DefaultHeight;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
