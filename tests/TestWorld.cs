using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host's world for a test: a fresh engine, PlayerPrefs in a file of the test's own and a seeded Random.
/// </summary>
public static class TestWorld
{
    public static string PrefsFile;

    /// <summary>The host's scenes, with the program started at <paramref name="scene"/> (none: nothing loaded).</summary>
    public static void Start(string scene = null, bool keepPrefs = false)
    {
        if (!keepPrefs || PrefsFile == null)
        {
            PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".prefs");
        }
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
        World.Register();
        UnityEngine.Random.InitState(7);
        // A new program has loaded no level yet (AsyncUtil keeps the last load in a static).
        typeof(IceEngine.Utils.AsyncUtil).GetField("_async", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        if (scene != null)
        {
            Host.LoadScene(scene);
        }
    }

    /// <summary>Only the kit's scene built by <paramref name="build"/>.</summary>
    public static void Scene(Action build)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs-kit.prefs"));
        Host.Reset();
        Host.RegisterScene("Test", build);
        Host.LoadScene("Test");
    }

    public static string Run(params string[] commands)
    {
        var output = "";
        foreach (var command in commands)
        {
            output += Program.Run(command);
        }
        return output;
    }
}
