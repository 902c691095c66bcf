// Stand-in for the IronSource ads SDK: no real ads are served. A rewarded video and an interstitial are always
// available; showing one raises the SDK's events on the following frames (one per frame), as the service would.
using System;
using UnityEngine;

public sealed class IronSource
{
    static readonly IronSource agent = new IronSource();

    public static IronSource Agent { get { return agent; } }

    public void setUserId(string userId)
    {
    }

    /// <summary>
    /// Does nothing here, whereas the SDK initialises with this app key and starts fetching ads;
    /// setUserId, validateIntegration and onApplicationPause likewise pass nothing on.
    /// </summary>
    public void init(string appKey)
    {
    }

    public void validateIntegration()
    {
    }

    public void onApplicationPause(bool isPaused)
    {
    }

    public bool isRewardedVideoAvailable()
    {
        return true;
    }

    public void showRewardedVideo()
    {
        Debug.Log("[Ads stand-in] rewarded video shown");
        IronSourceEvents.RaiseRewardedVideoShow();
    }

    public void loadInterstitial()
    {
        IronSourceEvents.RaiseInterstitialLoaded();
    }

    public bool isInterstitialReady()
    {
        return true;
    }

    public void showInterstitial()
    {
        Debug.Log("[Ads stand-in] interstitial shown");
        IronSourceEvents.RaiseInterstitialShow();
    }
}

public class IronSourceError
{
    /// <summary>
    /// Always empty here, whereas the SDK gives the error's text; nothing in this file raises a
    /// failure event.
    /// </summary>
    string description = string.Empty;

    public string getDescription()
    {
        return description;
    }
}

public class IronSourcePlacement
{
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;

    internal static void RaiseRewardedVideoShow()
    {
        StandInFrames.Later(
            () => Raise(onRewardedVideoAdOpenedEvent),
            () => Raise(onRewardedVideoAdStartedEvent),
            () => Raise(onRewardedVideoAdEndedEvent),
            () => { if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(new IronSourcePlacement()); },
            () => Raise(onRewardedVideoAdClosedEvent));
    }

    internal static void RaiseInterstitialLoaded()
    {
        StandInFrames.Later(() => Raise(onInterstitialAdReadyEvent));
    }

    internal static void RaiseInterstitialShow()
    {
        StandInFrames.Later(
            () => Raise(onInterstitialAdOpenedEvent),
            () => Raise(onInterstitialAdShowSucceededEvent),
            () => Raise(onInterstitialAdClosedEvent));
    }

    static void Raise(Action handlers)
    {
        if (handlers != null)
        {
            handlers();
        }
    }
}
