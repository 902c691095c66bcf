/*
 * Wraps the IronSource ad SDK as a persistent singleton that plays rewarded videos and
 * interstitials, tracks a cooldown for each ad type, and decides when an interstitial may be
 * shown. Callers start a rewarded video through PlayVideoAd, and the SDK's opened, rewarded and
 * closed events then drive PlayAdBegin and OnAdComplete, which pass the stored callback whether
 * the reward was earned. Interstitials follow the same shape: callers gate with
 * CanShowInterstitial, IsInterstitialReady or CheckForInterstitialAfterCycle, then
 * ShowInterstitial stores a callback that the closed or show-failed event runs. Cooldown
 * timestamps live in SaveData.adTimers, keyed by the enum's integer value, and session counters
 * reset after a pause longer than 29 minutes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AdManager : MonoBehaviour
{
    public static AdManager inst;

    private bool subscribed;

    private bool ready;

    /// <summary>
    /// Seconds between real SDK availability queries made by IsAdAvailable.
    /// </summary>
    private float adCheckRate = 10f;

    private float nextAdCheck;

    /// <summary>
    /// Cached answer that IsAdAvailable returns between queries.
    /// </summary>
    private bool lastAdResult;

    /// <summary>
    /// Set by PlayVideoAd and read when the video closes or fails to show; nothing here clears it
    /// afterward.
    /// </summary>
    private Action<bool> videoAdCallback;

    /// <summary>
    /// Reset when a video opens and set by the rewarded event, so it reflects only the current
    /// video.
    /// </summary>
    private bool adRewarded;

    private Action interstitialCallback;

    [Header("Runtime stuff")]
    public bool watchingAd;

    public bool skipInterstitial;

    private int adsThisSession;

    private int interstitialsThisSession;

    public AdTimerType watchingAdType = AdTimerType.GetClams;

    [Header("Num runs overall before interstitials are shown")]
    public int minInterstitialTotalRuns = 6;

    [Header("Num runs each session before interstitials are shown")]
    public int minInterstitialSessionRuns = 2;

    [Header("Num rewardad views to stop Interstitials per session")]
    public int numAdsToBlockInterstitialsInSession = 2;

    private int runsThisSession;

    [Header("Gap runs between Intterstitials (Range)")]
    public int runGapMinInterstitials = 2;

    public int runGapMaxInterstitials = 4;

    private int nextRunGap = 2;

    public bool watchingInterstitial;

    public bool useReward;

    /// <summary>
    /// MinValue means no ad has been stamped yet, so HasAnyAdBeenWatchedInLastSeconds returns false
    /// until SetLastAdTime runs.
    /// </summary>
    private DateTime lastAdView = DateTime.MinValue;

    private int lastAdRun;

    [Header("Interstitial/Runs")]
    public float timeInterval = 45f;

    private bool adShowedInFirstCycle;

    private int currentCycleNumber;

    private DateTime pauseTime;

    private TimeSpan lastPauseDuration;

    private void OnEnable()
    {
        // The flag keeps a repeated OnEnable from adding each handler twice, which would make
        // every SDK event run its handler twice.
        if (!subscribed)
        {
            subscribed = true;
            IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
            IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
        }
    }

    private void OnDisable()
    {
        if (subscribed)
        {
            IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
            IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialAdShowSucceededEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
            subscribed = false;
        }
    }

    private void Awake()
    {
        // This replaces whatever value the Inspector holds, so interstitials become eligible after
        // 3 total runs.
        minInterstitialTotalRuns = 3;
        if (inst == null)
        {
            inst = this;
            UnityEngine.Object.DontDestroyOnLoad(this);
        }
        else
        {
            // A later duplicate destroys itself and returns before SDK setup, so init runs only
            // for the first instance.
            UnityEngine.Object.Destroy(gameObject);
            return;
        }
        string advertisingIdentifier = SystemInfo.deviceUniqueIdentifier;
        string appKey = "YOUR_IRONSOURCE_APP_KEY";
        // The device identifier is registered as the SDK user id before init is called.
        IronSource.Agent.setUserId(advertisingIdentifier);
        IronSource.Agent.init(appKey);
        Debug.Log("IronSource: Init");
    }

    private IEnumerator Start()
    {
        IronSource.Agent.validateIntegration();
        // The first interstitial load waits one second after validation, and ready, which
        // AdsInitialised reports, turns true only after that load request.
        yield return new WaitForSeconds(1f);
        IronSource.Agent.loadInterstitial();
        ready = true;
        yield return null;
    }

    /// <summary>
    /// These editor context-menu helpers pass the same argument the ad code uses when an ad starts
    /// (false) or ends (true).
    /// </summary>
    [ContextMenu("TestAudioPause TRUE")]
    public void Pause_True()
    {
        MusicManager.Instance.PauseAllSound(false);
    }

    [ContextMenu("TestAudioPause FALSE")]
    public void Pause_False()
    {
        MusicManager.Instance.PauseAllSound(true);
    }

    public bool AdsInitialised()
    {
        return ready;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("AdManager::Game paused: " + pauseStatus);
        IronSource.Agent.onApplicationPause(pauseStatus);
        // Pausing records the time, and resuming measures the gap from it.
        if (pauseStatus)
        {
            pauseTime = GetNowTime();
            return;
        }
        // Coming back from the background clears the interstitial flag even if no SDK event did.
        watchingInterstitial = false;
        lastPauseDuration = GetNowTime() - pauseTime;
        // For example, a 30-minute absence gives 30 > 29, so the rewarded-ad and interstitial
        // counts restart as a new session.
        if (lastPauseDuration.TotalMinutes > 29.0)
        {
            adsThisSession = 0;
            interstitialsThisSession = 0;
        }
    }

    private DateTime GetNowTime()
    {
        return UnbiasedTime.Instance.Now();
    }

    public bool IsAdAvailable
    {
        get
        {
            // Returns false for the first 8 seconds after startup. After that the SDK is asked at
            // most once per adCheckRate: a read at Time.time 12 queries and caches the result, and
            // reads before 22 return that cached value.
            if (Time.time < 8f)
            {
                return false;
            }
            if (Time.time > nextAdCheck)
            {
                nextAdCheck = Time.time + adCheckRate;
                lastAdResult = inst.IsRewardVideoAvailable();
            }
            return lastAdResult;
        }
    }

    public bool IsRewardVideoAvailable()
    {
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    public void PlayRewardVideo()
    {
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            Debug.Log("AdManager::PlayAd - Video Available TRUE");
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            Debug.Log("AdManager::PlayAd - Video Available FALSE");
            // Nothing is shown, so this ends as a failed show does.
            RewardedVideoAdShowFailedEvent(null);
        }
    }

    public void PlayVideoAd(AdTimerType type, Action<bool> callback)
    {
        if (SaveData.Instance.vipPass)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("Type", type.ToString());
            Analytics.CustomEvent("VIP Bypass", dictionary);
            SetLastAdTime(type, GetNowTime());
            callback(true);
        }
        else
        {
            // The callback runs from OnAdComplete after the opened event, or with false when the
            // show fails or no video is available.
            MusicManager.Instance.PauseAllSound(false);
            videoAdCallback = callback;
            // PlayAdBegin uses this to stamp the cooldown and log analytics for this type when the
            // opened event arrives.
            watchingAdType = type;
            PlayRewardVideo();
        }
    }

    /// <summary>
    /// Runs from the SDK opened event. The adsThisSession count raised here is what
    /// CanShowInterstitial uses to block interstitials.
    /// </summary>
    public void PlayAdBegin()
    {
        watchingAd = true;
        adRewarded = false;
        SetLastAdTime(watchingAdType, GetNowTime());
        adsThisSession++;
        SaveData.Instance.adsWatched++;
        IDictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("runs", SaveData.Instance.gamesPlayed);
        dictionary.Add("coins", SaveData.Instance.TotalStars);
        dictionary.Add("type", watchingAdType.ToString());
        dictionary.Add("num_ads", adsThisSession);
        dictionary.Add("num_ads_all", SaveData.Instance.adsWatched);
        Analytics.CustomEvent("ShowAd", dictionary);
    }

    public void OnAdComplete()
    {
        MusicManager.Instance.PauseAllSound(true);
        // The callback receives true only when the rewarded event came before the close.
        if (watchingAd && videoAdCallback != null)
        {
            videoAdCallback(adRewarded);
        }
        // Clearing this after the callback means a later close event without a new opened event
        // will not call it again.
        watchingAd = false;
    }

    public void OnInterstitialComplete()
    {
        if (interstitialCallback != null)
        {
            interstitialCallback();
        }
        watchingAd = false;
        MusicManager.Instance.PauseAllSound(true);
    }

    public void ShowInterstitial(Action callback)
    {
        // The state below is set right after the show request; OnInterstitialComplete later runs
        // the stored callback and restores sound.
        IronSource.Agent.showInterstitial();
        watchingInterstitial = true;
        interstitialsThisSession++;
        // Random.Range with int bounds excludes the upper bound, hence the +1, so with 2 and 4 the
        // gap is 2, 3 or 4.
        nextRunGap = UnityEngine.Random.Range(runGapMinInterstitials, runGapMaxInterstitials + 1);
        interstitialCallback = callback;
        MusicManager.Instance.PauseAllSound(false);
        IDictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("runs", SaveData.Instance.gamesPlayed);
        dictionary.Add("coins", SaveData.Instance.TotalStars);
        dictionary.Add("num_int", interstitialsThisSession);
        Analytics.CustomEvent("ShowInterstitial", dictionary);
    }

    /// <summary>
    /// The checks run in order and the first failure returns false. Because skipInterstitial comes
    /// after the purchase, run-count and VIP checks, the one-shot skip flag is used up only when
    /// those pass.
    /// </summary>
    public bool CanShowInterstitial()
    {
        useReward = false;
        int totalRuns = SaveData.Instance.gamesPlayed;
        int gamesPlayedSession = SaveData.Instance.gamesPlayedSession;
        Debug.LogWarning("Can Interstitial? numRuns: " + totalRuns + " - minInterstitialTotalRuns: " + minInterstitialTotalRuns);
        if (SaveData.Instance.hasBoughtCharacter)
        {
            return false;
        }
        // For example, with minInterstitialTotalRuns at 3 (set in Awake), a player with 2 games
        // played is refused.
        if (totalRuns < minInterstitialTotalRuns)
        {
            return false;
        }
        if (SaveData.Instance.vipPass)
        {
            return false;
        }
        if (skipInterstitial)
        {
            skipInterstitial = false;
            return false;
        }
        // With numAdsToBlockInterstitialsInSession at 2, interstitials stop once a third rewarded
        // ad has opened this session.
        if (adsThisSession > numAdsToBlockInterstitialsInSession)
        {
            return false;
        }
        Debug.LogWarning("Runs? " + gamesPlayedSession + " - min? " + minInterstitialSessionRuns);
        if (gamesPlayedSession < minInterstitialSessionRuns)
        {
            return false;
        }
        return true;
    }

    public bool IsInterstitialReady()
    {
        // forceReady stays false, so the result follows the SDK alone. When nothing is loaded, a
        // load is requested and useReward becomes true; when an ad is loaded, useReward becomes
        // false.
        bool forceReady = false;
        if (IronSource.Agent.isInterstitialReady() || forceReady)
        {
            useReward = false;
            return true;
        }
        if (!forceReady)
        {
            IronSource.Agent.loadInterstitial();
        }
        useReward = true;
        return false;
    }

    /// <summary>
    /// Works across pairs of cycles. On an odd cycle, a last run of at least timeInterval seconds
    /// returns true and marks the pair. On the next even cycle, a marked pair returns false and
    /// clears the mark, while an unmarked pair returns true. With 45, runs of 50 s then any length
    /// give true, false; runs of 30 s then any length give false, true.
    /// </summary>
    public bool CheckForInterstitialAfterCycle()
    {
        currentCycleNumber++;
        if (currentCycleNumber % 2 == 1)
        {
            if (LevelManager.Instance.lastRunTime >= timeInterval)
            {
                adShowedInFirstCycle = true;
                return true;
            }
        }
        else
        {
            if (adShowedInFirstCycle)
            {
                adShowedInFirstCycle = false;
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The opened and closed events carry the rewarded flow, and the rewarded event between them
    /// sets adRewarded.
    /// </summary>
    private void RewardedVideoAdOpenedEvent()
    {
        PlayAdBegin();
    }

    private void RewardedVideoAdClosedEvent()
    {
        OnAdComplete();
    }

    private void RewardedVideoAvailabilityChangedEvent(bool available)
    {
    }

    private void RewardedVideoAdStartedEvent()
    {
    }

    private void RewardedVideoAdEndedEvent()
    {
        watchingInterstitial = false;
    }

    private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        watchingInterstitial = false;
        adRewarded = true;
    }

    private void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        watchingInterstitial = false;
        MusicManager.Instance.PauseAllSound(true);
        if (videoAdCallback != null)
        {
            videoAdCallback(false);
        }
    }

    private void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        // Another load is requested right after each failure.
        Debug.Log("*** Interstitial failed to load: " + error.getDescription());
        IronSource.Agent.loadInterstitial();
    }

    private void InterstitialAdShowSucceededEvent()
    {
        watchingInterstitial = false;
    }

    private void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        watchingInterstitial = false;
        OnInterstitialComplete();
    }

    private void InterstitialAdClickedEvent()
    {
    }

    private void InterstitialAdClosedEvent()
    {
        watchingInterstitial = false;
        // The next interstitial is requested and the Interstitial cooldown stamped before the
        // callback runs.
        IronSource.Agent.loadInterstitial();
        SetLastAdTime(AdTimerType.Interstitial, GetNowTime());
        OnInterstitialComplete();
    }

    private void InterstitialAdReadyEvent()
    {
        Debug.Log("*** Interstitial is loaded!");
    }

    private void InterstitialAdOpenedEvent()
    {
        watchingInterstitial = false;
    }

    public DateTime GetLastAdTime(AdTimerType t)
    {
        // A type with no stored time reports the current time. IsAdTimeElapsed is then false for
        // it, and GetTimeToNextAd returns its full interval.
        if (SaveData.Instance.adTimers.ContainsKey((int)t))
        {
            return SaveData.Instance.adTimers[(int)t];
        }
        return GetNowTime();
    }

    public void SetLastAdTime(AdTimerType t, DateTime time)
    {
        // Stamping any type also moves lastAdView and lastAdRun, so
        // HasAnyAdBeenWatchedInLastSeconds counts every kind of ad.
        if (SaveData.Instance.adTimers.ContainsKey((int)t))
        {
            SaveData.Instance.adTimers[(int)t] = time;
        }
        else
        {
            SaveData.Instance.adTimers.Add((int)t, time);
        }
        lastAdView = time;
        SetLastInterstitialData(time);
    }

    public void SetLastInterstitialData(DateTime time)
    {
        lastAdRun = SaveData.Instance.gamesPlayed;
    }

    public bool IsAdTimeElapsed(AdTimerType t, DateTime now)
    {
        // For example, GetClams stamped at 12:00 with its 10-minute interval counts as elapsed
        // only for a now after 12:10.
        if (now > GetLastAdTime(t).AddMinutes(GetAdInterval(t)))
        {
            return true;
        }
        return false;
    }

    public TimeSpan GetTimeToNextAd(AdTimerType t, DateTime now)
    {
        // The result turns negative once the interval has passed.
        return GetLastAdTime(t).AddMinutes(GetAdInterval(t)) - now;
    }

    public bool HasAnyAdBeenWatchedInLastSeconds(int numSeconds, DateTime now)
    {
        // Measured from the most recent stamp of any ad type.
        return (now - lastAdView).TotalSeconds < numSeconds;
    }

    public int GetAdInterval(AdTimerType t)
    {
        // Intervals are minutes, as AddMinutes uses them; Interstitial and any other type fall to
        // 30.
        switch (t)
        {
            case AdTimerType.General:
                return 20;
            case AdTimerType.GetClams:
                return 10;
            default:
                return 30;
        }
    }
}
