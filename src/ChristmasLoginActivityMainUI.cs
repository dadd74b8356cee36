/*
 * Shows the Christmas login calendar popup. Each LoginItem is put in a not-arrived, arriving or
 * arrived state from the user model's counts, and tapping a day closes the popup to preview that
 * day's skins, then reopens it. The bool panel data marks a forced popup. In that mode the
 * calendar, close and play buttons are disabled, and the newest claimed day plays its strike
 * animation after the show effect. When that animation completes, the reward view opens; closing
 * the reward view closes the panel. Once hiding finishes, the day's cutscene plays. ClosePanel is
 * the one exit and sends the close tracking event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using Spine.Unity;
using Spine;
using UnityEngine.Assertions;

public class ChristmasLoginActivityMainUI : PopupPanel
{
    /// <summary>
    /// Number of days in the calendar. An alreadyGetCount at or above it shows the all-arrived
    /// notice.
    /// </summary>
    private const int TotalDays = ChristmasLoginActivityController.MAX_GET_COUNT;

    public HighLightButton closeBtn;
    public HighLightButton normalPlayBtn;
    public GameObject normalColorDeco;
    public GameObject normalSnowDeco;
    public Text normalLvText;
    public HighLightButton bonusPlayBtn;
    public GameObject bonusColorDeco;
    public GameObject bonusSnowDeco;
    public GameObject notArriveNotifyText;
    public GameObject arrivedAllNotifyText;
    public GameObject rewardObj;
    public SkeletonGraphic rewardSpine;
    public List<LoginItem> loginItems = new List<LoginItem>();

    /// <summary>
    /// Set from the panel data on each show. It decides the tracking source, the button state, the
    /// strike animation and the cutscene played after hiding.
    /// </summary>
    private bool _isForcePopup;
    private ChristmasLoginActivityController _controller;
    private ChristmasLoginActivityUserModel _userModel;
    /// <summary>
    /// Tracking source sent with every event: "0" for a forced popup, "1" otherwise.
    /// </summary>
    private string _source;

    public void ClosePanel()
    {
        // Prevents a second close while the hide effect runs, and does nothing when no popup
        // manager exists.
        if (IsHiding() || PopupPanelManager.Current == null)
        {
            return;
        }
        Tracker.Instance.TrackChristmasLogin("4", _source, _userModel.mayGetCount.ToString(), _userModel.alreadyGetCount.ToString(), string.Empty);
        PopupPanelManager.Current.HideChristmasLoginActivityMainUI(this);
    }

    public void PreViewSkin(int dayValue)
    {
        List<string> skins = GetSkinByDay(dayValue);
        // Maps other than House and Island have no skin list, so the preview is skipped.
        if (skins == null || skins.Count == 0)
        {
            return;
        }

        Tracker.Instance.TrackChristmasLogin("3", _source, _userModel.mayGetCount.ToString(), _userModel.alreadyGetCount.ToString(), dayValue.ToString());
        ClosePanel();
        HopEnvController.Current.SetIEntranceCloudVisiable(false);
        // When the preview ends, the callback reopens the popup as non-forced and shows the
        // entrance cloud again.
        HopEnvController.Current.StartPreviewSkins(false, skins, () =>
        {
            PopupPanelManager.Current.ShowChristmasLoginActivityMainUI(false);
            HopEnvController.Current.SetIEntranceCloudVisiable(true);
        }, "Christmas_" + dayValue);
    }

    public void GoToTutoUI()
    {
        ClosePanel();
        if (PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.ShowChristmasLoginActivityPreUI(false);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _controller = Singleton<ActivityManager>.Instance.GetController<ChristmasLoginActivityController>(ActivityType.ChristmasLogin, false);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel<ChristmasLoginActivityUserModel>();
        }
        rewardObj.SetActive(false);
    }

    private void Start()
    {
        closeBtn.onClick.AddListener(() => ClosePanel());
        // The normal and bonus play buttons do the same thing. OnShowEffectStart shows only one of
        // them, depending on the bonus state.
        normalPlayBtn.onClick.AddListener(() =>
        {
            Tracker.Instance.TrackChristmasLogin("2", _source, _userModel.mayGetCount.ToString(), _userModel.alreadyGetCount.ToString(), string.Empty);
            ClosePanel();
            PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromChristmasLoginActivity, null);
        });
        bonusPlayBtn.onClick.AddListener(() =>
        {
            Tracker.Instance.TrackChristmasLogin("2", _source, _userModel.mayGetCount.ToString(), _userModel.alreadyGetCount.ToString(), string.Empty);
            ClosePanel();
            PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromChristmasLoginActivity, null);
        });
        rewardObj.GetComponent<Button>().onClick.AddListener(CloseAwardsView);

        foreach (LoginItem loginItem in loginItems)
        {
            LoginItem item = loginItem;
            item.notArriveBtn.onClick.AddListener(() =>
            {
                // Day 1 ignores taps while it is not arrived. Other not-arrived days still preview
                // their skins.
                if (item.day != 1)
                {
                    PreViewSkin(item.day);
                }
            });
            item.arrivingBtn.onClick.AddListener(() => PreViewSkin(item.day));
            item.arrivedBtn.onClick.AddListener(() => PreViewSkin(item.day));
        }
    }

    private void Update()
    {
        // Closes as soon as the activity time runs out or the user model is missing, which
        // includes the case where no controller was found in Awake.
        if (_userModel == null || _userModel.timeLeft <= 0d)
        {
            ClosePanel();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _isForcePopup = (bool)_popupPanelAnimInfo.data;
        bool isBonus = BonusDataManager.Instance.isBonus;

        // Colour decorations show when an award can be claimed and snow decorations otherwise, on
        // both play button variants.
        bool canGetAward = _controller.IsCanGetAward();
        normalColorDeco.SetActive(canGetAward);
        bonusColorDeco.SetActive(canGetAward);
        normalSnowDeco.SetActive(!canGetAward);
        bonusSnowDeco.SetActive(!canGetAward);

        normalLvText.text = MapUINormal.GetPlayLevelID().ToString();
        normalPlayBtn.gameObject.SetActive(!isBonus);
        bonusPlayBtn.gameObject.SetActive(isBonus);

        bool arrivedAll = _userModel.alreadyGetCount >= TotalDays;
        arrivedAllNotifyText.SetActive(arrivedAll);
        notArriveNotifyText.SetActive(!arrivedAll);

        // Called after _isForcePopup is set, because the pose of the newest claimed day depends on
        // it.
        InitItem();
        if (_isForcePopup)
        {
            _source = "0";
            // The reward view's button is not in the disabled set, so a forced popup is left
            // through the reward view.
            DisableAllBtns();
        }
        else
        {
            _source = "1";
            EnableAllBtns();
        }
        Tracker.Instance.TrackChristmasLogin("1", _source, _userModel.mayGetCount.ToString(), _userModel.alreadyGetCount.ToString(), string.Empty);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        if (_isForcePopup)
        {
            // Index alreadyGetCount - 1 is the newest claimed day. This needs loginItems ordered
            // by day from 1 and at least one claimed day; for example, 3 claimed days strike
            // loginItems[2].
            SkeletonGraphic markSpine = loginItems[_userModel.alreadyGetCount - 1].markSpine;
            markSpine.AnimationState.Data.DefaultMix = 0f;
            // Zero mix starts "strike" at once from the "still_0" pose set by InitItem, then the
            // mark holds on "still_1". The end of "strike" triggers ShowMarkComplete.
            markSpine.AnimationState.SetAnimation(0, "strike", false);
            markSpine.AnimationState.AddAnimation(0, "still_1", false, 0f);
        }
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        if (!_isForcePopup)
        {
            return;
        }
        // The cutscene plays only for a forced popup, and only if the controller returns a path
        // for the current claimed count. Its flag in cutsceneFinishStateList is set right after it
        // starts.
        string cutscenePath = _controller.GetWillPlayCutScenePath(_userModel.alreadyGetCount);
        if (string.IsNullOrEmpty(cutscenePath))
        {
            return;
        }
        _controller.PlayCutscene(cutscenePath, CutsceneStartType.Event);
        _userModel.cutsceneFinishStateList[_userModel.alreadyGetCount - 1] = true;
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escape goes through ClosePanel, so it is tracked like a button close.
        ClosePanel();
        return true;
    }

    private void CloseAwardsView()
    {
        rewardSpine.AnimationState.Data.DefaultMix = 0f;
        rewardSpine.AnimationState.SetAnimation(0, "out", false);
        // Hides the reward view and then closes the panel, which is how a forced popup ends.
        rewardObj.SetActive(false);
        ClosePanel();
    }

    private void ShowMarkComplete(TrackEntry entry)
    {
        // Complete fires for every animation on a subscribed mark, so only a finished "strike"
        // opens the reward view.
        if (!entry.animation.Name.Contains("strike"))
        {
            return;
        }
        rewardObj.SetActive(true);
        // The reward skin is named after the claimed count, for example "3" after the third day.
        // Then "in" plays and "still_2" loops.
        rewardSpine.Skeleton.SetSkin(_userModel.alreadyGetCount.ToString());
        rewardSpine.AnimationState.Data.DefaultMix = 0f;
        rewardSpine.AnimationState.SetAnimation(0, "in", false);
        rewardSpine.AnimationState.AddAnimation(0, "still_2", true, 0f);
    }

    private List<string> GetSkinByDay(int dayValue)
    {
        MapType currentMap = Singleton<GameManager>.Instance.User.CurrentMap;
        if (currentMap == MapType.House)
        {
            return _controller.GetXmasLoginConfigItemByDay(dayValue).skinMansion;
        }
        if (currentMap == MapType.Island)
        {
            return _controller.GetXmasLoginConfigItemByDay(dayValue).skinIsland;
        }
        return null;
    }

    private void EnableAllBtns()
    {
        SetAllBtnsEnabled(true);
    }

    private void DisableAllBtns()
    {
        SetAllBtnsEnabled(false);
    }

    private void SetAllBtnsEnabled(bool enabled)
    {
        foreach (LoginItem item in loginItems)
        {
            item.notArriveBtn.enabled = enabled;
            item.arrivingBtn.enabled = enabled;
            item.arrivedBtn.enabled = enabled;
        }
        closeBtn.enabled = enabled;
        normalPlayBtn.enabled = enabled;
        bonusPlayBtn.enabled = enabled;
    }

    private void InitItem()
    {
        // Example with mayGetCount 5 and alreadyGetCount 2: days 1 and 2 are arrived with a mark,
        // day 3 is arriving, days 4 and 5 are arrived without a mark, and days 6 and later are not
        // arrived.
        foreach (LoginItem item in loginItems)
        {
            int day = item.day;
            item.notArriveObj.SetActive(false);
            item.arrivingObj.SetActive(false);
            item.arrivedObj.SetActive(false);

            if (day > _userModel.mayGetCount)
            {
                item.notArriveObj.SetActive(true);
            }
            else if (day <= _userModel.alreadyGetCount)
            {
                item.arrivedObj.SetActive(true);
                // Removing the handler before adding it keeps one handler per mark when the panel
                // is shown more than once.
                item.markSpine.AnimationState.Complete -= ShowMarkComplete;
                item.markSpine.AnimationState.Complete += ShowMarkComplete;
                // In a forced popup, the newest claimed day rests on "still_0" so that the strike
                // can play over it. Every other claimed day rests on "still_1".
                string stillAnimation = _isForcePopup && day == _userModel.alreadyGetCount ? "still_0" : "still_1";
                item.markSpine.AnimationState.Data.DefaultMix = 0f;
                item.markSpine.AnimationState.SetAnimation(0, stillAnimation, false);
            }
            else if (day == _userModel.alreadyGetCount + 1)
            {
                // A normal open marks the next day with the red border, while a forced popup shows
                // the plain border.
                item.normalBorderObj.SetActive(_isForcePopup);
                item.redBorderObj.SetActive(!_isForcePopup);
                item.arrivingObj.SetActive(true);
            }
            else
            {
                // Days after the next day, up to mayGetCount, use the arrived look with the mark
                // hidden.
                item.markSpine.gameObject.SetActive(false);
                item.arrivedObj.SetActive(true);
            }
        }
    }

    [Serializable]
    public class LoginItem
    {
        public int day;
        public GameObject notArriveObj;
        public Button notArriveBtn;
        public GameObject arrivingObj;
        public GameObject normalBorderObj;
        public GameObject redBorderObj;
        public Button arrivingBtn;
        public GameObject arrivedObj;
        public SkeletonGraphic markSpine;
        public Button arrivedBtn;
    }
}
