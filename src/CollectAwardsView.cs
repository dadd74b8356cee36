/*
 * Shows a popup of rewards. On opening it reads its CollectAwardsViewData, sets the texts and the
 * close button, grants the rewards if the caller has not, builds the reward item views and places
 * an optional actor prefab. Granting holds back the gold, energy and star counters through delay
 * infos. The collect click, which escape also triggers, releases them once and asks the popup
 * manager to hide the view. When the hide effect ends, the item views and the actor are removed,
 * the closed event is raised with the source type and the close callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Lists rewards with a collect button. Rewards not yet granted are granted when the view opens and
/// held back from the info bar counters; collecting lets the counters count up, closes the view and
/// raises "OPEN_GIFT_VIEW_CLOSED" with the source.
/// </summary>
public class CollectAwardsView : PopupPanel
{
    public class CollectAwardsViewData
    {
        public List<SystemAwardItem> awards;
        public RewardBoxSourceType sourceType;
        public Action closeCallback;
        public string introduceKey;
        public bool showCloseButton;
        public string titleKey;
        public string actorPath;
        public string buttonKey;

        /// <summary>
        /// True when the caller has already granted the rewards and holds the counters back itself.
        /// </summary>
        public bool awardsGot;
        /// <summary>
        /// Each of these stays null when nothing of its kind is held back. GetAwards sets them from
        /// the rewards it grants, and ReleaseDelayInfos is handed all three on collect.
        /// </summary>
        public PropertyViewDelayInfo<int> goldDelayInfo;
        public PropertyViewDelayInfo<EnergyStruct> energyDelayInfo;
        public PropertyViewDelayInfo<int> starDelayInfo;

        /// <summary>
        /// Rewards the view grants.
        /// </summary>
        public CollectAwardsViewData(List<SystemAwardItem> awards, RewardBoxSourceType sourceType, Action closeCallback, string introduceKey,
            bool showCloseButton = true, string titleKey = "", string actorPath = "", string buttonKey = "")
        {
            // A null list becomes an empty one, so the grant loop and the view building always get
            // a list.
            this.awards = awards ?? new List<SystemAwardItem>();
            this.sourceType = sourceType;
            this.closeCallback = closeCallback;
            this.introduceKey = introduceKey;
            this.showCloseButton = showCloseButton;
            this.titleKey = titleKey;
            this.actorPath = actorPath;
            this.buttonKey = buttonKey;
        }

        /// <summary>
        /// Rewards the caller has granted, with the counters it holds back.
        /// </summary>
        public CollectAwardsViewData(List<SystemAwardItem> awards, PropertyViewDelayInfo<int> goldDelayInfo, PropertyViewDelayInfo<EnergyStruct> energyDelayInfo,
            PropertyViewDelayInfo<int> starDelayInfo, RewardBoxSourceType sourceType, Action closeCallback, string introduceKey, bool showCloseButton,
            string titleKey, string actorPath, string buttonKey = "")
            : this(awards, sourceType, closeCallback, introduceKey, showCloseButton, titleKey, actorPath, buttonKey)
        {
            // Marked as granted, so OnShowEffectStart does not grant these rewards a second time.
            awardsGot = true;
            this.goldDelayInfo = goldDelayInfo;
            this.energyDelayInfo = energyDelayInfo;
            this.starDelayInfo = starDelayInfo;
        }
    }

    public Text titleText;
    public Text introduceText;
    public Text buttonText;
    public GameObject closeButton;
    public Transform actorHolder;
    public Transform awardsHolder;
    public SystemAwardItemView awardItemTemplate;

    private CollectAwardsViewData _data;
    /// <summary>
    /// Set on the first collect, so the counters are released and the hide is requested only once
    /// per showing.
    /// </summary>
    private bool _collected;
    private GameObject _actor;
    private List<SystemAwardItemView> _awardViews = new List<SystemAwardItemView>();

    protected override void Awake()
    {
        base.Awake();
        if (awardItemTemplate != null)
        {
            // The template is hidden so that it is not shown among the rewards itself.
            awardItemTemplate.gameObject.SetActive(false);
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The data must be a CollectAwardsViewData, because the lines below dereference it without
        // a check.
        _data = _popupPanelAnimInfo.data as CollectAwardsViewData;
        _collected = false;
        OpenGiftView.SetText(titleText, _data.titleKey);
        OpenGiftView.SetText(introduceText, _data.introduceKey);
        OpenGiftView.SetText(buttonText, _data.buttonKey);
        if (closeButton != null)
        {
            closeButton.SetActive(_data.showCloseButton);
        }
        // Rewards are granted before the item views are built, so they are kept even if the view
        // never gets collected.
        if (!_data.awardsGot)
        {
            GetAwards();
        }
        // Views left from an earlier showing are cleared before the new ones are added.
        OpenGiftView.ClearAwardViews(_awardViews);
        OpenGiftView.AddAwardViews(awardItemTemplate, awardsHolder, _data.awards, _awardViews);
        CreateActor();
    }

    /// <summary>
    /// Grants the rewards at once, so they are kept whatever happens to the view, and holds back the
    /// counters until they are collected.
    /// </summary>
    private void GetAwards()
    {
        UserModel user = Singleton<GameManager>.Instance.User;
        UserInfo userInfo = UserInfo.Current;
        foreach (SystemAwardItem award in _data.awards)
        {
            // An award's own track source wins. Otherwise the view's source is mapped, so for
            // example DeepLink becomes DeepLink, and an unmapped source gives none.
            user.GetAward(award, award.trackSource != TrackGotSource.none ? award.trackSource : ToTrackGotSource(_data.sourceType));
            // Without UserInfo the award is still granted, but no counter is held back.
            if (userInfo == null)
            {
                continue;
            }
            if (award.type == SysteItemType.Diamond)
            {
                // A delay of float.MaxValue holds the gold counter back until OnCollectClick
                // releases it.
                _data.goldDelayInfo = userInfo.goldPropertyView.AddDelayInfo(float.MaxValue, award.num, false);
            }
            else if (award.type == SysteItemType.Energy)
            {
                // Plain energy goes into the first field of EnergyStruct and unlimited energy into
                // the second. Both kinds write the same energyDelayInfo.
                _data.energyDelayInfo = userInfo.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(award.num, 0), false);
            }
            else if (award.type == SysteItemType.UnlimitEnergy)
            {
                _data.energyDelayInfo = userInfo.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, award.num), false);
            }
            else if (award.type == SysteItemType.Star)
            {
                _data.starDelayInfo = userInfo.starPropertyView.AddDelayInfo(float.MaxValue, award.num, false);
            }
        }
        _data.awardsGot = true;
        // The data is saved right after granting, so the rewards persist even if the view does not
        // reach its collect step.
        Singleton<GameManager>.Instance.SaveData();
    }

    private static TrackGotSource ToTrackGotSource(RewardBoxSourceType sourceType)
    {
        switch (sourceType)
        {
            case RewardBoxSourceType.DailyBonus:
                return TrackGotSource.DailyBonus;
            case RewardBoxSourceType.DeepLink:
                return TrackGotSource.DeepLink;
            case RewardBoxSourceType.BakingActivity:
                return TrackGotSource.BakeActivity;
            case RewardBoxSourceType.BalloonActivity:
                return TrackGotSource.BalloonActivity;
            case RewardBoxSourceType.BeachActivity:
                return TrackGotSource.BeachPartyActivity;
            case RewardBoxSourceType.ChristmasLoginActivity:
                return TrackGotSource.ChristmasLoginActivity;
            case RewardBoxSourceType.HalloweenActivity:
                return TrackGotSource.HalloweenActivity;
            case RewardBoxSourceType.SnowBallActivity:
                return TrackGotSource.SnowBallActivity;
            case RewardBoxSourceType.ToyCarActivity:
                return TrackGotSource.ToyCarActivity;
            case RewardBoxSourceType.ValentineSale:
                return TrackGotSource.ValentineDailyBird;
            default:
                return TrackGotSource.none;
        }
    }

    private void CreateActor()
    {
        if (string.IsNullOrEmpty(_data.actorPath))
        {
            return;
        }
        _actor = AssetUtility.InstantiatePrefab(_data.actorPath, true, true, true);
        if (_actor != null)
        {
            // Falls back to mainContent when actorHolder is not set. Because worldPositionStays is
            // false, the position and scale set next are local to that parent.
            _actor.transform.SetParent(actorHolder != null ? actorHolder : mainContent, false);
            _actor.transform.localPosition = Vector3.zero;
            _actor.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The counters held back for these rewards count up now.
    /// </summary>
    public void OnCollectClick()
    {
        // Clicks are ignored while the show or hide animation runs, and after the first collect.
        if (IsShowingOrHiding() || _collected)
        {
            return;
        }
        _collected = true;
        OpenGiftView.ReleaseDelayInfos(_data.goldDelayInfo, _data.energyDelayInfo, _data.starDelayInfo);
        SoundManager.Instance.PopupWindowUp();
        PopupPanelManager.Current.HideCollectAwardsView(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escape counts as collecting, so the held-back counters are still released.
        OnCollectClick();
        return true;
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        OpenGiftView.ClearAwardViews(_awardViews);
        if (_actor != null)
        {
            Destroy(_actor);
            _actor = null;
        }
        CollectAwardsViewData data = _data;
        // The field is cleared first, and the event and the callback use the local copy.
        _data = null;
        if (data != null)
        {
            EventManager.ExecuteEvent<RewardBoxSourceType>(OpenGiftView.CLOSED_EVENT, data.sourceType);
            if (data.closeCallback != null)
            {
                data.closeCallback();
            }
        }
    }
}
