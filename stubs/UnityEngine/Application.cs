// Stand-in for Unity's Application, SystemInfo, Screen and Resources (UnityEngine): working replacement (Resources holds nothing: Load gives null), written for this headless build.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Unlike Unity's per-user platform folder, this is GAME_DATA_DIR or a save folder in the
        /// working directory, created on each read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                var dir = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "save") : env;
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string bundleIdentifier { get { return "com.rennotro.runner"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static void Quit() { EngineLoop.QuitRequested = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return null; }
    }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { English }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed for every machine here; Unity gives each device its own id.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "headless-device-0001"; } }
        public static string deviceModel { get { return "Headless"; } }
        public static string operatingSystem { get { return "Linux"; } }
        public static bool supportsImageEffects { get { return false; } }
        public static bool supportsRenderTextures { get { return false; } }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 160f; } }
    }
}
