/*
 * Base class for buttons that offer a rewarded video. A click tracks the entry and calls ShowAds.
 * ShowAds plays the video when one is cached; otherwise it hides the button, shows the no-video
 * box and fires onHide. ShowOver restores music and, on success, uses up one play from the user's
 * shared count. CheckVisible runs an ordered list of global and per-button conditions and records
 * the first one that fails in hideReason. Subclasses supply the placement, award, track source and
 * unlock level, and override the hook checks that apply to them.
 */
using System;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public abstract class AdsButton : MonoBehaviour
{
    protected abstract string placement { get; }
    public System.Action onHide;
    protected Button _button;
    /// <summary>
    /// Set by each visibility check to the first failing reason, or None. It is sent with every
    /// later tracking call, so tracked events carry the reason from the most recent check.
    /// </summary>
    protected VideoAdsTrackHideEntryReason hideReason;

    public abstract string GetAward();
    public abstract VideoAdsTrackSource GetTrackSource();
    public abstract bool CheckClosed();

    protected abstract int GetUnlockLevel();

    protected virtual void Awake()
    {
        _button = GetComponent<Button>();
        // Requires a Button on the same GameObject. Each click tracks the entry click first and
        // then tries to play.
        _button.onClick.AddListener(() =>
        {
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ClickEntry, GetTrackSource(), GetAward(), hideReason);
            ShowAds();
        });
    }

    protected virtual void ShowAds()
    {
        if (HopVideoAds.instance.IsCached())
        {
            // The connecting overlay and stopped music stay in effect until ShowOver undoes them
            // when the ad finishes.
            ConnectingServerCanvas.instance.Show();
            SoundManager.Instance.StopBGMusic();
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.BeginPlay, GetTrackSource(), GetAward(), hideReason);
            HopVideoAds.instance.Show(ShowOver, placement);
        }
        else
        {
            PopupPanelManager.Current.ShowNoVideoAdsBox();
            // Passing false skips the generic show/hide tracking, because a HideEntry with the
            // NotReady reason is sent explicitly on the next line.
            CheckVisibleAndSetActive(false);
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.HideEntry, GetTrackSource(), GetAward(), VideoAdsTrackHideEntryReason.NotReady);
            if (onHide != null)
            {
                onHide();
            }
        }
    }

    public virtual void ShowOver(bool succ)
    {
        SoundManager.Instance.ResumeBGMusic();
        ConnectingServerCanvas.instance.Hide();
        // Only a completed play uses up one of the shared count. Granting the reward is left to
        // subclasses, which report it through TrackReward.
        if (succ)
        {
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.PlayComplete, GetTrackSource(), GetAward(), hideReason);
            QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.remainCountTotal--;
        }
        else
        {
            PopupPanelManager.Current.ShowNoVideoAdsBox();
            Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.PlayFailed, GetTrackSource(), GetAward(), hideReason); 
        }
    }

    public virtual void CheckVisibleAndSetActive(bool sendTrack = true)
    {
        bool bRes = CheckVisible();
        gameObject.SetActive(bRes);
        if (sendTrack)
        {
            if (bRes)
            {
                Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ShowEntry, GetTrackSource(), GetAward(), hideReason);
            }
            else
            {
                Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.HideEntry, GetTrackSource(), GetAward(), hideReason);
            }
        }
    }

    public virtual bool CheckVisible()
    {
        return CheckVisibleInner();
    }

    private bool CheckVisibleInner()
    {
        // Checks run in a fixed order and stop at the first failure, so hideReason is the first
        // failing condition; reordering them changes which reason is tracked.
        hideReason = VideoAdsTrackHideEntryReason.None;
        if (VideoAdsConfig.Current.totalShowCountMax == 0)
        {
            hideReason = VideoAdsTrackHideEntryReason.AdsNotOpen;
            return false;
        }
        if (HopVideoAds.instance.isLowMemoryDevice)
        {
            hideReason = VideoAdsTrackHideEntryReason.IsLowMemoryDevice;
            return false;
        }
        
        if (!Singleton<NetworkStatus>.Instance.IsConnectivity)
        {
            hideReason = VideoAdsTrackHideEntryReason.NetworkNotReachable;
           return false;
        }
        if (!HopVideoAds.instance.IsCached())
        {
            hideReason = VideoAdsTrackHideEntryReason.NotReady;
            return false;
        }
        if (CheckLevelNotEnough())
        {
            hideReason = VideoAdsTrackHideEntryReason.LevelNotEnough;
            return false;
        }
        if (CheckClosed())
        {
            hideReason = VideoAdsTrackHideEntryReason.Closed;
            return false;
        }
        if (CheckPaid())
        {
            hideReason = VideoAdsTrackHideEntryReason.HasPaid;
            return false;
        }
        if (QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.CheckUnlockLimit())
        {
            hideReason = VideoAdsTrackHideEntryReason.InstallDayLimit;
            return false;
        }
        if (QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.remainCountTotal <= 0)
        {
            hideReason = VideoAdsTrackHideEntryReason.GlobalCountEnough;
            return false;
        }
        if (CheckCountEnough())
        {
            hideReason = VideoAdsTrackHideEntryReason.CountEnough;
            return false;
        }
        if (CheckColdDown())
        {
            hideReason = VideoAdsTrackHideEntryReason.Countdown;
            return false;
        }
        if (AllTaskComplete())
        {
            hideReason = VideoAdsTrackHideEntryReason.AllTaskComplete;
            return false;
        }
        if (CheckTaskAnimationBlock())
        {
            hideReason = VideoAdsTrackHideEntryReason.TaskAnimationBlock;
            return false;
        }
        if (CheckAddFiveNotFirstTime())
        {
            hideReason = VideoAdsTrackHideEntryReason.AddFiveNotFirstTime;
            return false;
        }

        return true;
    }

    //等级不满足
    protected virtual bool CheckLevelNotEnough()
    {
        // CurrMaxLevel + 1 is compared with the unlock level. With CurrMaxLevel 14 and unlock
        // level 15, 15 < 15 is false, so the entry is not blocked.
        return QuabeRex.Singleton<GameManager>.Instance.User.CurrMaxLevel + 1 < GetUnlockLevel();
    }

    /// <summary>
    /// 是否次数达到上限
    /// </summary>
    /// <returns>true：次数达到上限</returns>
    protected virtual bool CheckCountEnough()
    {
        // These hooks return false by default, so a subclass only blocks on the conditions it
        // overrides.
        return false;
    }

    /// <summary>
    /// 是否冷却中
    /// </summary>
    /// <returns>true：冷却中</returns>
    protected virtual bool CheckColdDown()
    {
        return false;
    }

    /// <summary>
    /// 是否任务冲锋进度动画正在播放
    /// </summary>
    protected virtual bool CheckTaskAnimationBlock()
    {
        return false;
    }

    /// <summary>
    /// +5格子提示 非逻辑上的第一次
    /// </summary>
    protected virtual bool CheckAddFiveNotFirstTime()
    {
        return false;
    }

    protected virtual bool AllTaskComplete()
    {
        return false;
    }

    /// <summary>
    /// 检查用户是否在指定等级前付过费
    /// </summary>
    protected virtual bool CheckPaid()
    {
        // Config group 0 uses stored flags: adsPaid when this button unlocks at level 50, adsPaid1
        // for any other unlock level. Other groups block only when the config asks to record
        // payment and the user paid before the unlock level.
        if (QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.adsConfigIndex == 0)
        {
            return GetUnlockLevel() == 50
                ? QuabeRex.Singleton<GameManager>.Instance.User.adsPaid
                : QuabeRex.Singleton<GameManager>.Instance.User.adsPaid1;
        }
        return VideoAdsConfig.Current.neadRecordPay && QuabeRex.Singleton<GameManager>.Instance.User.UserPaidBeforeLevel(GetUnlockLevel());
    }

    protected void TrackReward()
    {
        // Sends the reward claim with whatever hideReason the last visibility check left.
        Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ClaimReward, GetTrackSource(), GetAward(), hideReason);
    }
}
