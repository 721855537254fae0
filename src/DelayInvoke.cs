using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs actions after a delay from a runner object that survives scene loads.
/// </summary>
public static class DelayInvoke
{
    private sealed class DelayRunner : MonoBehaviour
    {
    }

    private static DelayRunner runner;

    /// <summary>
    /// Made on first use, and again once destroyed.
    /// </summary>
    internal static MonoBehaviour Runner
    {
        get
        {
            if (runner == null)
            {
                GameObject go = new GameObject("DelayInvoke");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DelayRunner>();
            }
            return runner;
        }
    }

    public static void delayDo(Action action, float seconds)
    {
        Runner.StartCoroutine(start(action, seconds));
    }

    /// <summary>
    /// Waits the given seconds of game time, then runs the action.
    /// </summary>
    public static IEnumerator start(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
