/*
 * Runs a reward chest popup as a small state machine. OnShowEffectStart reads the Data handed to
 * the popup, fills the texts, places the chest and actor, and plays the chest's idle animation in
 * state WaitOpen. OnContinueClick, which overlay taps and escape also reach, moves WaitOpen to
 * ShowAwards (open animation, one view per award, close button) and ShowAwards to Collected
 * (release held counters, ask the manager to hide). OnHideEffectDone destroys everything the show
 * created, resets to Closed, then raises CLOSED_EVENT and calls the close callback. The static
 * helpers keep no state of their own.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Opens a reward chest. The chest (an object already on screen or a prefab) shakes and waits; a tap
/// opens it and shows the rewards; the next tap hands them over: the info bar counters held back
/// for them count up, the view closes and "OPEN_GIFT_VIEW_CLOSED" is raised with the source of the
/// rewards. The rewards were granted by the caller before.
/// </summary>
public class OpenGiftView : PopupPanel
{
    /// <summary>
    /// Raised from OnHideEffectDone with Data.SourceType as its argument.
    /// </summary>
    public const string CLOSED_EVENT = "OPEN_GIFT_VIEW_CLOSED";

    /// <summary>
    /// Spine animation names on track 0 of the chest: strike plays once on show, then still1 loops
    /// until the open animation replaces it.
    /// </summary>
    private const string ANIM_STRIKE = "strike";
    private const string ANIM_STILL = "still1";
    private const string ANIM_OPEN = "shou";

    /// <summary>
    /// What a chest holds and how it is presented.
    /// </summary>
    public class Data
    {
        public List<SystemAwardItem> awards;
        /// <summary>
        /// When both are set, CreateGiftBox uses giftBox and ignores giftBoxPath.
        /// </summary>
        public Transform giftBox;
        public string giftBoxPath;
        /// <summary>
        /// Counters held back when the rewards were granted, for example with a float.MaxValue
        /// delay in OrderActionDeepLinkAward; null means nothing is held for that counter.
        /// </summary>
        public PropertyViewDelayInfo<int> goldDelayInfo;
        public PropertyViewDelayInfo<EnergyStruct> energyDelayInfo;
        public PropertyViewDelayInfo<int> starDelayInfo;
        public string introduceKey;
        public bool showCloseButton;
        public string titleKey;
        public string actorPath;
        public string buttonKey;
        public Action closeCallback;

        /// <summary>
        /// giftBox is a chest already on screen; it is taken into the view and destroyed with it.
        /// </summary>
        public Data(List<SystemAwardItem> awards, Transform giftBox, PropertyViewDelayInfo<int> goldDelayInfo, PropertyViewDelayInfo<EnergyStruct> energyDelayInfo,
            PropertyViewDelayInfo<int> starDelayInfo = null, string introduceKey = "", bool showCloseButton = true, string titleKey = "", string actorPath = "",
            string buttonKey = "", Action closeCallback = null)
            : this(awards, goldDelayInfo, energyDelayInfo, starDelayInfo, introduceKey, showCloseButton, titleKey, actorPath, buttonKey, closeCallback)
        {
            this.giftBox = giftBox;
        }

        /// <summary>
        /// giftBoxPath is the prefab of the chest.
        /// </summary>
        public Data(List<SystemAwardItem> awards, string giftBoxPath, PropertyViewDelayInfo<int> goldDelayInfo, PropertyViewDelayInfo<EnergyStruct> energyDelayInfo,
            PropertyViewDelayInfo<int> starDelayInfo = null, string introduceKey = "", bool showCloseButton = true, string titleKey = "", string actorPath = "",
            string buttonKey = "", Action closeCallback = null)
            : this(awards, goldDelayInfo, energyDelayInfo, starDelayInfo, introduceKey, showCloseButton, titleKey, actorPath, buttonKey, closeCallback)
        {
            this.giftBoxPath = giftBoxPath;
        }

        /// <summary>
        /// Shared by both public constructors; a null awards list becomes an empty one, so
        /// SourceType and AddAwardViews can loop over it.
        /// </summary>
        private Data(List<SystemAwardItem> awards, PropertyViewDelayInfo<int> goldDelayInfo, PropertyViewDelayInfo<EnergyStruct> energyDelayInfo,
            PropertyViewDelayInfo<int> starDelayInfo, string introduceKey, bool showCloseButton, string titleKey, string actorPath, string buttonKey, Action closeCallback)
        {
            this.awards = awards ?? new List<SystemAwardItem>();
            this.goldDelayInfo = goldDelayInfo;
            this.energyDelayInfo = energyDelayInfo;
            this.starDelayInfo = starDelayInfo;
            this.introduceKey = introduceKey;
            this.showCloseButton = showCloseButton;
            this.titleKey = titleKey;
            this.actorPath = actorPath;
            this.buttonKey = buttonKey;
            this.closeCallback = closeCallback;
        }

        /// <summary>
        /// Where the rewards came from, after the source they were granted with.
        /// </summary>
        public RewardBoxSourceType SourceType
        {
            get
            {
                // The first award with a mapped source wins; for awards [one from an unmapped
                // source, one from DeepLink] the result is DeepLink. An empty list gives None.
                foreach (SystemAwardItem award in awards)
                {
                    RewardBoxSourceType sourceType = ToRewardBoxSourceType(award.trackSource);
                    if (sourceType != RewardBoxSourceType.None)
                    {
                        return sourceType;
                    }
                }
                return RewardBoxSourceType.None;
            }
        }
    }

    /// <summary>
    /// Closed outside a showing; Collected makes further taps do nothing while the hide effect
    /// runs.
    /// </summary>
    private enum State
    {
        Closed,
        WaitOpen,
        ShowAwards,
        Collected,
    }

    public Text titleText;
    public Text introduceText;
    public Text buttonText;
    public GameObject closeButton;
    public Transform giftBoxHolder;
    public Transform actorHolder;
    public Transform awardsHolder;
    public SystemAwardItemView awardItemTemplate;

    private Data _data;
    private State _state = State.Closed;
    private GameObject _giftBox;
    private GameObject _actor;
    private SkeletonGraphic _giftBoxSpine;
    /// <summary>
    /// Reused between showings and emptied both when showing starts and when hiding ends.
    /// </summary>
    private List<SystemAwardItemView> _awardViews = new List<SystemAwardItemView>();

    /// <summary>
    /// Any source not listed maps to None, which SourceType skips over.
    /// </summary>
    public static RewardBoxSourceType ToRewardBoxSourceType(TrackGotSource source)
    {
        switch (source)
        {
            case TrackGotSource.DailyBonus:
                return RewardBoxSourceType.DailyBonus;
            case TrackGotSource.DeepLink:
                return RewardBoxSourceType.DeepLink;
            case TrackGotSource.BakeActivity:
                return RewardBoxSourceType.BakingActivity;
            case TrackGotSource.BalloonActivity:
                return RewardBoxSourceType.BalloonActivity;
            case TrackGotSource.BeachPartyActivity:
                return RewardBoxSourceType.BeachActivity;
            case TrackGotSource.ChristmasLoginActivity:
                return RewardBoxSourceType.ChristmasLoginActivity;
            case TrackGotSource.HalloweenActivity:
                return RewardBoxSourceType.HalloweenActivity;
            case TrackGotSource.SnowBallActivity:
                return RewardBoxSourceType.SnowBallActivity;
            case TrackGotSource.ToyCarActivity:
                return RewardBoxSourceType.ToyCarActivity;
            case TrackGotSource.ValentineDailyBird:
                return RewardBoxSourceType.ValentineSale;
            default:
                return RewardBoxSourceType.None;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (awardItemTemplate != null)
        {
            // The template stays hidden so that only its clones appear.
            awardItemTemplate.gameObject.SetActive(false);
        }
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType wayType)
    {
        return PopupEffectType.FADE;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The Data given when the popup was shown arrives here through the panel's animation info.
        _data = _popupPanelAnimInfo.data as Data;
        SetText(titleText, _data.titleKey);
        SetText(introduceText, _data.introduceKey);
        SetText(buttonText, _data.buttonKey);
        if (closeButton != null)
        {
            // Hidden until the chest opens; OpenGiftBox then shows it according to
            // showCloseButton.
            closeButton.SetActive(false);
        }
        // Clears views left from a previous showing before new ones can be added.
        ClearAwardViews(_awardViews);
        CreateGiftBox();
        CreateActor();

        // Set before the animation starts so the first tap opens the chest.
        _state = State.WaitOpen;
        if (_giftBoxSpine != null)
        {
            _giftBoxSpine.AnimationState.SetAnimation(0, ANIM_STRIKE, false);
            // Queued with no delay, so the still loop starts right after strike ends.
            _giftBoxSpine.AnimationState.AddAnimation(0, ANIM_STILL, true, 0f);
        }
    }

    /// <summary>
    /// Shows the text of the language key, or hides the text where there is no key.
    /// </summary>
    public static void SetText(Text text, string key)
    {
        if (text == null)
        {
            return;
        }
        // A null or empty key hides the text object and leaves its previous text as it was.
        text.gameObject.SetActive(!string.IsNullOrEmpty(key));
        if (!string.IsNullOrEmpty(key))
        {
            text.text = LangConfig.Current.GetLangByKey(key);
        }
    }

    private void CreateGiftBox()
    {
        Transform holder = giftBoxHolder != null ? giftBoxHolder : mainContent;
        if (_data.giftBox != null)
        {
            _giftBox = _data.giftBox.gameObject;
            // worldPositionStays is true, so a chest already on screen keeps its place while it
            // moves into the view.
            _giftBox.transform.SetParent(holder, true);
        }
        else if (!string.IsNullOrEmpty(_data.giftBoxPath))
        {
            _giftBox = AssetUtility.InstantiatePrefab(_data.giftBoxPath, true, true, true);
            if (_giftBox != null)
            {
                // Unlike the on-screen chest, a new prefab goes to the holder's origin at unit
                // scale.
                _giftBox.transform.SetParent(holder, false);
                _giftBox.transform.localPosition = Vector3.zero;
                _giftBox.transform.localScale = Vector3.one;
            }
        }
        // Searches inactive children too; if there is no chest or no SkeletonGraphic, every
        // animation call is skipped.
        _giftBoxSpine = _giftBox != null ? _giftBox.GetComponentInChildren<SkeletonGraphic>(true) : null;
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
            _actor.transform.SetParent(actorHolder != null ? actorHolder : mainContent, false);
            _actor.transform.localPosition = Vector3.zero;
            _actor.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// First tap opens the chest, the second hands the rewards over.
    /// </summary>
    public void OnContinueClick()
    {
        // Taps during the show or hide effect are ignored, so the chest cannot open or be
        // collected mid-fade.
        if (IsShowingOrHiding())
        {
            return;
        }
        // In Closed or Collected a tap does nothing.
        if (_state == State.WaitOpen)
        {
            OpenGiftBox();
        }
        else if (_state == State.ShowAwards)
        {
            Collect();
        }
    }

    public override void BoxOverlayClick()
    {
        OnContinueClick();
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // A back press acts like a tap, advancing the chest one step, whenever the base panel
        // allows escaping.
        OnContinueClick();
        return true;
    }

    private void OpenGiftBox()
    {
        _state = State.ShowAwards;
        if (_giftBoxSpine != null)
        {
            _giftBoxSpine.AnimationState.SetAnimation(0, ANIM_OPEN, false);
        }
        // Award views exist only after opening, so the rewards stay hidden while the chest waits.
        AddAwardViews(awardItemTemplate, awardsHolder, _data.awards, _awardViews);
        if (closeButton != null)
        {
            closeButton.SetActive(_data.showCloseButton);
        }
        SoundManager.Instance.PopupWindowDown();
    }

    /// <summary>
    /// A view of the template for each reward, under awardsHolder (else beside the template), added
    /// to views; none without a template.
    /// </summary>
    public static void AddAwardViews(SystemAwardItemView awardItemTemplate, Transform awardsHolder, List<SystemAwardItem> awards, List<SystemAwardItemView> views)
    {
        if (awardItemTemplate == null)
        {
            return;
        }
        // Without a holder, the clones become siblings of the template.
        Transform holder = awardsHolder != null ? awardsHolder : awardItemTemplate.transform.parent;
        foreach (SystemAwardItem award in awards)
        {
            // The template must carry a SystemAwardItemView, because each clone's component is
            // used without a null check.
            SystemAwardItemView view = Instantiate(awardItemTemplate.gameObject).GetComponent<SystemAwardItemView>();
            view.transform.SetParent(holder, false);
            view.gameObject.SetActive(true);
            view.UpdateView(award);
            views.Add(view);
        }
    }

    private void Collect()
    {
        // Set before hiding so that later taps in this showing fall through OnContinueClick.
        _state = State.Collected;
        // A zero delay lets each held counter count up now rather than never.
        ReleaseDelayInfos(_data.goldDelayInfo, _data.energyDelayInfo, _data.starDelayInfo);
        PopupPanelManager.Current.HideOpenGiftView(this);
    }

    /// <summary>
    /// The counters held back for these rewards count up now.
    /// </summary>
    public static void ReleaseDelayInfos(PropertyViewDelayInfo<int> goldDelayInfo, PropertyViewDelayInfo<EnergyStruct> energyDelayInfo, PropertyViewDelayInfo<int> starDelayInfo)
    {
        if (goldDelayInfo != null)
        {
            goldDelayInfo.SetDelayTime(0f);
        }
        if (energyDelayInfo != null)
        {
            energyDelayInfo.SetDelayTime(0f);
        }
        if (starDelayInfo != null)
        {
            starDelayInfo.SetDelayTime(0f);
        }
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        // Destroying the chest here also destroys a chest that was passed in already on screen,
        // since it was moved under the view.
        ClearAwardViews(_awardViews);
        if (_giftBox != null)
        {
            Destroy(_giftBox);
            _giftBox = null;
            _giftBoxSpine = null;
        }
        if (_actor != null)
        {
            Destroy(_actor);
            _actor = null;
        }
        // Back to Closed, so a later showing starts clean from OnShowEffectStart.
        _state = State.Closed;

        // Kept in a local and cleared first, so the event and the callback get this chest's data
        // even if a handler shows the view again.
        Data data = _data;
        _data = null;
        if (data != null)
        {
            // The event is raised before the caller's callback runs.
            EventManager.ExecuteEvent<RewardBoxSourceType>(CLOSED_EVENT, data.SourceType);
            if (data.closeCallback != null)
            {
                data.closeCallback();
            }
        }
    }

    public static void ClearAwardViews(List<SystemAwardItemView> views)
    {
        foreach (SystemAwardItemView view in views)
        {
            // Skips entries whose objects are already destroyed.
            if (view != null)
            {
                Destroy(view.gameObject);
            }
        }
        // Emptied so the next AddAwardViews starts from nothing.
        views.Clear();
    }
}
