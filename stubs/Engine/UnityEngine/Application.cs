// Plain stand-in of UnityEngine.Application, Screen and Debug (UnityEngine): an Android device of 1280x720 whose folders come from the environment; logs go to standard output.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get { return Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") is string p && p != "" ? p : Path.Combine(Directory.GetCurrentDirectory(), "persistent"); }
        }
        public static string streamingAssetsPath
        {
            get { return Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH") is string p && p != "" ? p : Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }
        public static int targetFrameRate { get; set; } = -1;

        // Stand-in member: set by Quit(); the host ends its frame loop.
        public static bool quitRequested { get; set; }
        public static void Quit() { quitRequested = true; }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
        /// <summary>
        /// The context object is dropped here, while Unity links the logged message to it.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>
        /// Both profiler calls do nothing in this stub, while Unity's Profiler records the sample.
        /// </summary>
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}
