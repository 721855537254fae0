// Stand-in for the ad and rating SDK (and the game's extra-data server), written from this
// project's callers: calls log what they would do; results come back through RiseSdkListener.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class RiseSdk
{
    static RiseSdk instance;

    public static RiseSdk Instance
    {
        get
        {
            if (instance == null)
                instance = new RiseSdk();
            return instance;
        }
    }

    // The extra-data server is replaced by the local file named by RISESDK_EXTRA_DATA.
    public void Init()
    {
        Debug.Log("RiseSdk: Init");
        string path = Environment.GetEnvironmentVariable("RISESDK_EXTRA_DATA");
        if (!string.IsNullOrEmpty(path) && File.Exists(path))
            RiseSdkListener.Instance.Queue(File.ReadAllText(path));
    }

    public void ShowBanner(int pos)
    {
        Debug.Log("RiseSdk: ShowBanner " + pos);
    }

    public void CloseBanner()
    {
        Debug.Log("RiseSdk: CloseBanner");
    }

    public void Rate()
    {
        Debug.Log("RiseSdk: Rate");
    }

    public void ShowRewardAd(int adPos)
    {
        bool skipped = Environment.GetEnvironmentVariable("RISESDK_SKIP_ADS") == "1";
        Debug.Log("RiseSdk: ShowRewardAd " + adPos + (skipped ? " (skipped)" : " (completed)"));
        RiseSdkListener.Instance.Queue(!skipped, adPos);
    }
}

public class RiseSdkListener : MonoBehaviour
{
    static RiseSdkListener instance;

    public static event Action<string> OnReceiveServerExtra;
    public static event Action<bool, int> OnRewardAdEvent;

    // Results waiting for the next Update.
    List<Action> pending = new List<Action>();

    public static RiseSdkListener Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("RiseSdkListener");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<RiseSdkListener>();
            }
            return instance;
        }
    }

    internal void Queue(string serverExtra)
    {
        pending.Add(() => { if (OnReceiveServerExtra != null) OnReceiveServerExtra(serverExtra); });
    }

    internal void Queue(bool completed, int adPos)
    {
        pending.Add(() => { if (OnRewardAdEvent != null) OnRewardAdEvent(completed, adPos); });
    }

    void Update()
    {
        Action[] now = pending.ToArray();
        pending.Clear();
        foreach (Action raise in now)
            raise();
    }
}
