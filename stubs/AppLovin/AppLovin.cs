// Stand-in for the AppLovin SDK (class AppLovin): ads that play on the engine clock. One rewarded
// video is always ready; shown, it plays for RewardedVideoSeconds of game time and completes with
// the reward. An interstitial is ready once preloaded and plays for InterstitialSeconds. As the
// SDK does, it reports by sending onAppLovinEventReceived(event name) to the listener object named
// with SetUnityAdListener, from the next frame on.
using System.Collections.Generic;
using UnityEngine;

public static class AppLovin
{
    public const float RewardedVideoSeconds = 3f;
    public const float InterstitialSeconds = 2f;

    /// <summary>Every call made to the SDK, in order.</summary>
    public static readonly List<string> RecordedCalls = new List<string>();

    private static string s_SdkKey;
    private static bool s_Initialized;
    private static string s_Listener;
    private static bool s_InterstitialLoaded;
    private static bool s_Playing;

    static AppLovin()
    {
        EngineHost.Initializing += Reset;
    }

    // A new engine session starts with the SDK not set up.
    private static void Reset()
    {
        RecordedCalls.Clear();
        s_SdkKey = null;
        s_Initialized = false;
        s_Listener = null;
        s_InterstitialLoaded = false;
        s_Playing = false;
    }

    public static void SetSdkKey(string sdkKey)
    {
        RecordedCalls.Add("SetSdkKey " + sdkKey);
        s_SdkKey = sdkKey;
    }

    public static void InitializeSdk()
    {
        RecordedCalls.Add("InitializeSdk");
        if (string.IsNullOrEmpty(s_SdkKey))
        {
            Debug.LogError("[AppLovin] InitializeSdk without an SDK key.");
            return;
        }
        s_Initialized = true;
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        RecordedCalls.Add("SetUnityAdListener " + gameObjectName);
        s_Listener = gameObjectName;
    }

    /// <summary>The one rewarded video is ready whenever it is not playing.</summary>
    public static bool IsIncentInterstitialReady()
    {
        return s_Initialized && !s_Playing;
    }

    public static bool HasPreloadedInterstitial()
    {
        return s_Initialized && s_InterstitialLoaded && !s_Playing;
    }

    public static void LoadRewardedInterstitial()
    {
        RecordedCalls.Add("LoadRewardedInterstitial");
        Send(0f, s_Initialized ? "LOADEDREWARDED" : "LOADREWARDEDFAILED");
    }

    public static void PreloadInterstitial()
    {
        RecordedCalls.Add("PreloadInterstitial");
        if (!s_Initialized)
        {
            Send(0f, "LOADINTERFAILED");
            return;
        }
        s_InterstitialLoaded = true;
        Send(0f, "LOADEDINTER");
    }

    public static void ShowRewardedInterstitial()
    {
        ShowRewardedInterstitial(null);
    }

    public static void ShowRewardedInterstitial(string placement)
    {
        RecordedCalls.Add(placement == null ? "ShowRewardedInterstitial" : "ShowRewardedInterstitial " + placement);
        if (!IsIncentInterstitialReady())
        {
            Send(0f, "DISPLAYFAILEDREWARDED");
            return;
        }
        s_Playing = true;
        Send(0f, "DISPLAYEDREWARDED", "VIDEOBEGAN");
        StandInRunner.After(RewardedVideoSeconds, () =>
        {
            s_Playing = false;
            Deliver("VIDEOSTOPPED", "REWARDAPPROVED", "HIDDENREWARDED");
        });
    }

    public static void ShowInterstitial()
    {
        ShowInterstitial(null);
    }

    public static void ShowInterstitial(string placement)
    {
        RecordedCalls.Add(placement == null ? "ShowInterstitial" : "ShowInterstitial " + placement);
        if (!HasPreloadedInterstitial())
        {
            Send(0f, "DISPLAYFAILEDINTER");
            return;
        }
        s_Playing = true;
        s_InterstitialLoaded = false;
        Send(0f, "DISPLAYEDINTER", "VIDEOBEGAN");
        StandInRunner.After(InterstitialSeconds, () =>
        {
            s_Playing = false;
            Deliver("VIDEOSTOPPED", "HIDDENINTER");
        });
    }

    private static void Send(float afterSeconds, params string[] events)
    {
        StandInRunner.After(afterSeconds, () => Deliver(events));
    }

    private static void Deliver(params string[] events)
    {
        foreach (string ev in events)
        {
            if (string.IsNullOrEmpty(s_Listener))
            {
                return;
            }
            GameObject listener = GameObject.Find(s_Listener);
            if (listener != null)
            {
                listener.SendMessage("onAppLovinEventReceived", ev, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
