/*
 * Drives rewarded videos and interstitials through the AppLovin plugin and keeps the user's
 * video-ad cooldowns in step with the clock. HopVideoAds is a persistent singleton. Awake
 * initializes the SDK and starts caching. Update retries failed loads after a delay and renews the
 * cooldown windows and counts in VideoAdsModel. Each Show method stores one pending callback,
 * which the SDK event handler later completes with the reward result. VideoAdsModel holds the
 * per-user counts, cooldown end times, unlock delay and config group, and round-trips them through
 * JSON. Low-memory devices skip loading and treat every rewarded video as unavailable.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using QuabeRex;
using QuabeRex.Utils;

public class HopVideoAds : MonoBehaviour
{
    public enum AdsType
    {
        RewardVideo,
        Interstitial,
    }

    public const string PLACEMENT_EXTRA_TASKS = "EXTRA_TASKS";
    public const string PLACEMENT_SHORTEN_BUILD_TIME = "SHORTEN_BUILD_TIME";
    public const string PLACEMENT_P1_ADD_LIFE = "P1_ADD_LIFE";
    public const string PLACEMENT_EXTRA_MOVES = "EXTRA_MOVES";
    public const string PLACEMENT_DOUBLE_REWARDS = "DOUBLE_REWARDS";

    /// <summary>
    /// Seconds left before retrying a failed rewarded load; a value of zero or below means no retry
    /// is pending.
    /// </summary>
    private float _tryLoadWaitingTimeSecsPassed;
    /// <summary>
    /// Retry delay in seconds; it is copied into the countdown above when the SDK reports a failed
    /// load.
    /// </summary>
    [SerializeField]
    private int _tryLoadWaitingTimeSecs = 60;
    /// <summary>
    /// True from a load request until the SDK reports loaded or failed, so Update does not queue a
    /// second load.
    /// </summary>
    private bool _videoIsLoading;
    public static HopVideoAds instance;
    /// <summary>
    /// Only one callback is held at a time; a new Show or a started interstitial replaces any
    /// pending one.
    /// </summary>
    private System.Action<bool> _callback;
    public bool isLowMemoryDevice;
    /// <summary>
    /// Result for the current rewarded play. Each Show resets it to true, and early-close or
    /// rejection events set it to false.
    /// </summary>
    private bool _rewardApproved = true;
    /// <summary>
    /// These are kept after playback ends, so later SDK events can tell whether they belong to an
    /// interstitial and to which position and platform.
    /// </summary>
    private AdsType _playingOrLastPlayedType;
    private AdsPosition _playingOrLastPosition;
    private AdsPlatform _playingOrLastPlatform;
    // Use this for initialization
    void Awake()
    {
        instance = this;
        // The object survives scene loads; each Awake overwrites the static instance.
        GameObject.DontDestroyOnLoad(gameObject);
        isLowMemoryDevice = GameConfig.IsLowMemoryDevice();


        // Initialize the SDK with your API key
        Initialize();
    }
    private void Update()
    {
        if (isLowMemoryDevice)
        {
            return;
        }
        
        if (_tryLoadWaitingTimeSecsPassed > 0)
        {
            // Unscaled time keeps the retry countdown running even when timeScale is zero.
            _tryLoadWaitingTimeSecsPassed -= Time.unscaledDeltaTime;
            if (_tryLoadWaitingTimeSecsPassed <= 0
                && !IsCached()
                && !_videoIsLoading)
            {
                CacheVideo();
            }
        }

        // The cooldown logic below needs a loaded user; until one exists, only the retry countdown
        // runs.
        if (Singleton<GameManager>.Instance.User == null)
        {
            return;
        }

        VideoAdsModel ads = QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel;
        int timestamp = (int)Timmer.localTimeStamp;

        // While a cycle is running, passing its end starts a new window one cooldown from now and
        // refills every count. An end lying more than one cooldown ahead of now can only follow a
        // clock moved back; in that case only the window is restarted, and the counts are not
        // refilled.
        if (ads.nextResetTimeTotal > 0)
        {
            if (timestamp > ads.nextResetTimeTotal)
            {
                ads.ResetTimeTotal();
                ads.ResetRemainCounts();
            }
            else if (ads.nextResetTimeTotal > timestamp + VideoAdsConfig.Current.coldDownTimeSecs)
            {
                //系统时间篡改了
                 ads.ResetTimeTotal();
            }
        }
        else if (QuabeRex.Singleton<GameManager>.Instance.User.CurrMaxLevel + 1 >= VideoAdsConfig.Current.minUnlockLevel)
        {
            // With no cycle yet, the first one starts only once CurrMaxLevel + 1 reaches the
            // configured minimum unlock level.
            QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.ResetTimeTotal();
            //解锁第一次入口的时候，也随机开始不是冷却
            QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.nextResetTimeAdd5 = timestamp;
            QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.nextResetTimeDoubleLevelWinCoins = timestamp;
        }

        // Values of zero or below mean no cooldown and skip this guard; only an end more than one
        // cooldown ahead is restarted.
        if (ads.nextResetTimeAdd5 > 0 && ads.nextResetTimeAdd5 > timestamp + VideoAdsConfig.Current.coldDownTimeSecs)
        {
            //系统时间篡改了
            ads.ResetTimeAdd5();
        }

        if (ads.nextResetTimeDoubleLevelWinCoins > 0 && ads.nextResetTimeDoubleLevelWinCoins > timestamp + VideoAdsConfig.Current.coldDownTimeSecs)
        {
            //系统时间篡改了
            ads.ResetTimeDoubleLevelWinCoins();
        }
    }
    void Initialize()
    {
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");

        AppLovin.InitializeSdk();

        // The listener is registered by GameObject name, and the first rewarded load is requested
        // right after setup.
        AppLovin.SetUnityAdListener("HopVideoAds");

        CacheVideo();
    }

    void CacheVideo()
    {
        if (isLowMemoryDevice)
        {
            return;
        }
        // The flag is raised before the request, so Update's retry waits while a load is
        // outstanding. Only the LOADEDREWARDED or LOADREWARDEDFAILED events lower it.
        _videoIsLoading = true;
        AppLovin.LoadRewardedInterstitial();
    }

    void CacheInterstitial()
    {
        AppLovin.PreloadInterstitial();
    }

    public void TryCacheInterstitial(UserModel user)
    {
        // Preloads only when the user has an interstitial due and none is already loaded.
        if (user.HasInterstitialNeadToPlay() && !IsCachedInterstitial())
        {
            instance.CacheInterstitial();
        }
    }

    /// <summary>
    /// On low-memory devices, fails the callback passed in and plays nothing.
    /// </summary>
    public  void Show(System.Action<bool> callback, string placement)
    {
        // Low-memory devices report failure right away and play nothing; a null callback is
        // allowed.
        if (isLowMemoryDevice)
        {
            if (callback != null)
                callback(false);
            return;
        }
        // Every show attempt counts as a view and sends the Adjust video-ad event before playback,
        // whether or not a reward is later approved.
        Singleton<GameManager>.Instance.User.Ad_viewCount += 1;
        QuabeRex.Singleton<GameManager>.Instance.AdjustHelper.PlayVideoAd();
        _callback = callback;
        // Resetting the flag per play keeps a rejection from an earlier play from carrying over.
        _rewardApproved = true;
        _playingOrLastPlayedType = AdsType.RewardVideo;
        if (string.IsNullOrEmpty(placement))
        {
            AppLovin.ShowRewardedInterstitial();
        }
        else
        {
            AppLovin.ShowRewardedInterstitial(placement);
        }
    }

    /// <returns>true:代表成功启用插屏广告</returns>
    public bool ShowInterstitial(AdsPosition position, Action<bool> callback)
    {
        // Position and platform are stored before any check, so the tracking calls below use them
        // even when this returns false.
        _playingOrLastPosition = position;
        AdsPlatform platform = QuabeRex.Singleton<GameManager>.Instance.User.GetAdsPlatformAtPosition(position);
        _playingOrLastPlatform = platform;
        if (platform == AdsPlatform.None)
        {
            return false;
        }
        string placement = platform.ToString() + "_" + position.ToString();
        // The early returns leave the stored callback untouched. Only a play that actually starts
        // stores the callback and returns true.
        if (!Singleton<NetworkStatus>.Instance.IsConnectivity)
        {
            Tracker.Instance.TrackInterstitialAds(InterstitialAdsTrackAction.ConditionSatififiedButNotPlay, position,
                InterstitialAdsFailedReason.NetworkNotReachable, _playingOrLastPlatform);
            return false;
        }
        if (!IsCachedInterstitial())
        {
            Tracker.Instance.TrackInterstitialAds(InterstitialAdsTrackAction.ConditionSatififiedButNotPlay, position, InterstitialAdsFailedReason.NotReady, _playingOrLastPlatform);
            return false;
        }
        _playingOrLastPlayedType = AdsType.Interstitial;
        _callback = callback;

        Tracker.Instance.TrackInterstitialAds(InterstitialAdsTrackAction.ConditionSatisified, position, InterstitialAdsFailedReason.None, _playingOrLastPlatform);

        Tracker.Instance.TrackInterstitialAds(InterstitialAdsTrackAction.BeginPlay, position, InterstitialAdsFailedReason.None, _playingOrLastPlatform);
        // The connecting overlay stays up until the SDK sends HIDDENINTER.
        ConnectingServerCanvas.instance.Show();
        if (string.IsNullOrEmpty(placement))
        {
            AppLovin.ShowInterstitial();
        }
        else
        {
            AppLovin.ShowInterstitial(placement);
        }
        return true;
    }

    public bool IsCached()
    {
        // Low-memory devices always report no cached video, which also hides every AdsButton
        // through its visibility check.
        if (isLowMemoryDevice)
        {
            return false;
        }
        return AppLovin.IsIncentInterstitialReady();
    }

    public bool IsCachedInterstitial()
    {
        return AppLovin.HasPreloadedInterstitial();
    }

    #region Ads Listeners We Marked Earlier

    /// <summary>
    /// Handles the SDK's string events by substring match. The first branch whose marker occurs in
    /// the string wins, so the order of the checks decides which branch handles a given event.
    /// </summary>
    public void onAppLovinEventReceived(string ev)
    {
        if (ev.Contains("REWARDAPPROVED"))      // This will fire for incentivized ads you've queued.
        {
        }
        else if (ev.Contains("REWARDAPPROVEDINFO"))
        {
            string[] eventInfo = ev.Split(_delimeter);
        }
        else if (ev.Contains("LOADEDREWARDED"))
        {
             _videoIsLoading = false;
        }
        else if (ev.Contains("LOADREWARDEDFAILED"))
        {
            // A failed load arms the retry countdown, and Update requests a new load once it runs
            // out.
            _tryLoadWaitingTimeSecsPassed = _tryLoadWaitingTimeSecs;
            _videoIsLoading = false;
        }
        else if (ev.Contains("HIDDENREWARDED"))
        {
            // A rewarded video was closed.  Preload the next rewarded video.
            AppLovin.LoadRewardedInterstitial();
            // The next rewarded video is requested right away, and the pending callback is
            // completed with the approval result after a short delay.
            StartCoroutine(HIDDENREWARDED());
            
        }
        else if (ev.Contains("USERCLOSEDEARLY"))
        {
            // Early close or rejection turns the pending result into false, which HIDDENREWARDED
            // then passes to the callback.
            _rewardApproved = false;
        }
        else if (ev.Contains("VIDEOSTOPPED"))
        {
            // Interstitials complete on VIDEOSTOPPED and reuse the same delayed callback path as
            // rewarded videos.
            if (_playingOrLastPlayedType == AdsType.Interstitial)
            {
                Tracker.Instance.TrackInterstitialAds(InterstitialAdsTrackAction.PlayOver, _playingOrLastPosition, InterstitialAdsFailedReason.None, _playingOrLastPlatform);
                StartCoroutine(HIDDENREWARDED());
            }
        }
        else if (ev.Contains("HIDDENINTER"))
        {
            ConnectingServerCanvas.instance.Hide();
        }
        else if (ev.Contains("VIDEOBEGAN"))
        {
        }
        else if (ev.Contains("REWARDREJECTED"))
        {
            _rewardApproved = false;
        }
        else if (ev.Contains("CLICKED"))
        {
            if (_playingOrLastPlayedType == AdsType.Interstitial)
            {
                 Tracker.Instance.TrackInterstitialAds(InterstitialAdsTrackAction.ClickToStore, _playingOrLastPosition, InterstitialAdsFailedReason.None, _playingOrLastPlatform);
            }
        }
    }

    #endregion

    IEnumerator HIDDENREWARDED()
    {
        // Waits 0.2 seconds of scaled time, then invokes the callback once and clears it, so later
        // hide events find nothing to call.
        yield return new WaitForSeconds(0.2f);
        if (_callback != null)
        {
            _callback(_rewardApproved);
            _callback = null;
        }
    }
    /// <summary>
    /// Separator used when splitting SDK event info strings.
    /// </summary>
    private char[] _delimeter = new char[] { '|' };
}

/// <summary>
/// Per-user video-ad state. Counts and time fields start at -1, meaning not yet set, until
/// ResetRemainCounts or a reset method fills them.
/// </summary>
public class VideoAdsModel
{
    private UserModel _user;
    private int _adsConfigIndex;

    //是否可以第一次开放入口了
    public int _nextUnlockTimeGlobal = int.MaxValue;

    public int remainCountTotal = -1;
    public int remainCountTask = -1;
    public int remainCountEnergy = -1;
    public int remainCountBuildingSpeedUp = -1;
    public int remainCountLevelWin= -1;

    //双倍赢币冷却用
    public int nextResetTimeDoubleLevelWinCoins = -1;

    //+5格冷却用
    public int nextResetTimeAdd5 = -1;

    //所有广告时间统一冷却时间
    public int nextResetTimeTotal = -1;

    public VideoAdsModel(UserModel user)
    {
        _user = user;
    }


    public int adsConfigIndex
    {
        get { return _adsConfigIndex; }
        set { _adsConfigIndex = value; }
    }

    public void RandomAdsConfigIndex()
    {
        if (_user.CurrUser && !string.IsNullOrEmpty(_user.devId))
        {
            // The last character of devId is read as a hex digit and taken modulo the group count.
            // A final 'a' gives 10; with 4 groups that is index 2, and adsConfigIndex becomes the
            // group number stored there minus one. A last character that is not a hex digit makes
            // Convert.ToUInt64 throw a FormatException.
            var index = (int)Convert.ToUInt64(_user.devId.Substring(_user.devId.Length - 1 , 1) , 16) % CommonConfig.VideoAdsNewPlayerGroups.Count;
            if (index < 0 || index >= CommonConfig.VideoAdsNewPlayerGroups.Count)
            {
                Debug.LogError("错误的广告分组" + _user.devId + " " + index);
                adsConfigIndex = 0;
                return;
            }
            adsConfigIndex = CommonConfig.VideoAdsNewPlayerGroups[index] - 1;
        }
    }

    public void ResetTimeTotal()
    {
        int timestamp = (int)TimeUtil.GetUTCTimestamp();
        // The window ends coldDownTimeSecs after the current UTC time; the two methods below do
        // the same for their own timers.
        nextResetTimeTotal = timestamp + VideoAdsConfig.Current.coldDownTimeSecs;
    }

    public void ResetTimeAdd5()
    {
        int timestamp = (int)TimeUtil.GetUTCTimestamp();
        nextResetTimeAdd5 = timestamp + VideoAdsConfig.Current.coldDownTimeSecs;
    }

    public void ResetTimeDoubleLevelWinCoins()
    {
        int timestamp = (int)TimeUtil.GetUTCTimestamp();
        nextResetTimeDoubleLevelWinCoins = timestamp + VideoAdsConfig.Current.coldDownTimeSecs;
    }

    public bool CheckUnlockLimit()
    {
        // If the clock reads earlier than the window's start, the window restarts from now and the
        // entry stays locked. Once the clock passes the unlock time, the field becomes 0 and every
        // later call returns false. With unlockDaysSeconds 86400, a first call at 1000 sets 87400
        // and returns true; a call at 87401 sets 0 and returns false.
        InitUnlockLimit();
        int timestamp = (int)TimeUtil.GetUTCTimestamp();
        //如果已经过了，必然广告服解锁了
        if (timestamp < _nextUnlockTimeGlobal - VideoAdsConfig.Current.unlockDaysSeconds)
        {
            _nextUnlockTimeGlobal = timestamp + VideoAdsConfig.Current.unlockDaysSeconds;
            return true;
        }
        else
        {
            if (timestamp > _nextUnlockTimeGlobal)
            {
                _nextUnlockTimeGlobal = 0;
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public void InitUnlockLimit()
    {
        // int.MaxValue marks an unset value. Loading JSON without the key sets 0 instead, which
        // counts as already unlocked.
        if (_nextUnlockTimeGlobal == int.MaxValue)
        {
            _nextUnlockTimeGlobal = (int)TimeUtil.GetUTCTimestamp() + VideoAdsConfig.Current.unlockDaysSeconds;
        }
    }

    public void Reset()
    {
        // Counts are refilled from the config, and every cooldown is cleared to -1, meaning none.
        ResetRemainCounts();
        nextResetTimeDoubleLevelWinCoins = -1;
        nextResetTimeAdd5 = -1;
        nextResetTimeTotal = -1;
    }

    public void ResetRemainCounts()
    {
        remainCountTotal = VideoAdsConfig.Current.totalShowCountMax;
        remainCountTask = VideoAdsConfig.Current.taskShowCountMax;
        remainCountEnergy = VideoAdsConfig.Current.energyShowCountMax;
        remainCountLevelWin = VideoAdsConfig.Current.levelWinShowCountMax;
        remainCountBuildingSpeedUp = VideoAdsConfig.Current.buildingSpeedUpCountMax;
    }

    public void DeserializeFromJson(QuabeRex.Utils.MTJSONObject curJson)
    {
        if (curJson == null)
        {
            return;
        }
        // Missing keys keep the current value. The exceptions are nextUnlockTimeGlobal and
        // adsConfigIndex, which both fall back to 0.
        remainCountTotal = curJson.GetInt("remainCountTotal", remainCountTotal);
        remainCountTask = curJson.GetInt("remainCountTask", remainCountTask);
        remainCountBuildingSpeedUp = curJson.GetInt("remainCountBuildingSpeedUp", remainCountBuildingSpeedUp);
        remainCountLevelWin = curJson.GetInt("remainCountLevelWin", remainCountLevelWin);
        remainCountEnergy = curJson.GetInt("remainCountEnergy", remainCountEnergy);
        nextResetTimeDoubleLevelWinCoins = curJson.GetInt("nextResetTimeDoubleLevelWinCoins", nextResetTimeDoubleLevelWinCoins);
        nextResetTimeAdd5 = curJson.GetInt("nextResetTimeAdd5", nextResetTimeAdd5);
        nextResetTimeTotal = curJson.GetInt("nextResetTimeTotal", nextResetTimeTotal);
        _nextUnlockTimeGlobal = curJson.GetInt("nextUnlockTimeGlobal", 0);
        var jsonConfig = curJson.Get("adsConfigIndex");
        if (jsonConfig != null)
        {
            adsConfigIndex = curJson.Get("adsConfigIndex").i;
        }
        else
        {
            adsConfigIndex = 0;
        }
    }

    public QuabeRex.Utils.MTJSONObject SerializeToJson()
    {
        var json = QuabeRex.Utils.MTJSONObject.CreateDict();
        json.Set("remainCountTotal", remainCountTotal, true);
        json.Set("remainCountTask", remainCountTask, true);
        json.Set("remainCountEnergy", remainCountEnergy, true);
        json.Set("remainCountBuildingSpeedUp", remainCountBuildingSpeedUp, true);
        json.Set("remainCountLevelWin", remainCountLevelWin, true);
        json.Set("nextResetTimeDoubleLevelWinCoins", nextResetTimeDoubleLevelWinCoins, true);
        json.Set("nextResetTimeAdd5", nextResetTimeAdd5, true);
        json.Set("nextResetTimeTotal", nextResetTimeTotal, true);
        json.Set("nextUnlockTimeGlobal", _nextUnlockTimeGlobal, true);
        // The config group is saved only for the current user, and loading data without it gives
        // group 0.
        if (_user.CurrUser)
        {
            json.Set("adsConfigIndex", adsConfigIndex, true);
        }
        return json;
    }
}
