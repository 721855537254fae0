// Stand-in for Unity's Time, Application, Screen, Resources, Debug and Profiler (engine core), simulated.
using System;

namespace UnityEngine
{
    // Advanced by Host.Step.
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 30f;
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        /// <summary>
        /// Read-only and tied to the host's frame step; Unity's fixedDeltaTime is settable and
        /// defaults to 0.02.
        /// </summary>
        public static float fixedDeltaTime { get { return Host.deltaTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Fixed to local network here; Unity reports the device's actual state, NotReachable or
        /// carrier data among them.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static AsyncOperation LoadLevelAsync(string name) { return Host.LoadAsync(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Host.LoadAsync(name, true); }

        public static void Quit()
        {
            Host.quit = true;
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Only prints the URL; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    // Set by the host.
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = -2;  // SleepTimeout.SystemSetting
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    // Assets registered by the host (Host.RegisterResource).
    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            Host.s_resources.TryGetValue(path, out asset);
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset = Load(path);
            if (asset is GameObject && typeof(Component).IsAssignableFrom(typeof(T))) return ((GameObject)asset).GetComponent<T>();
            return asset as T;
        }

        /// <summary>
        /// Unloads nothing and is done at once, unlike Unity's, which frees unreferenced assets
        /// over time.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { progress = 1f, isDone = true }; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    // The old UnityEngine.Profiler; memory figures from the .NET heap.
    public static class Profiler
    {
        public static uint usedHeapSize { get { return (uint)GC.GetTotalMemory(false); } }
    }
}
