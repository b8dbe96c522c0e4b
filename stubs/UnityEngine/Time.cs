// Stand-in for Unity's Time and Debug (UnityEngine): working replacement, written for this headless build.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 30f;
        static float scale = 1f;
        internal static double t, ut;
        public static float time { get { return (float)t; } }
        public static float unscaledTime { get { return (float)ut; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        /// <summary>
        /// Each frame here lasts a fixed FrameStep times timeScale, while Unity measures each
        /// frame. realtimeSinceStartup below likewise follows this simulated time, not the clock.
        /// </summary>
        public static float deltaTime { get { return FrameStep * scale; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledDeltaTime { get { return FrameStep; } }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        internal static void Reset() { t = ut = 0; frameCount = 0; scale = 1f; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }
}
