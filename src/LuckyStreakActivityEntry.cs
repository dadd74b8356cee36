/*
 * Shows the lucky streak event on the map: it builds the icon from an asset-bundle prefab on the
 * first view update, picks one of two status panels by the user's streak count, and plays Spine
 * animations when the count grows. UpdateView fetches the controller and user model from
 * ActivityManager and must run before ShowStreakCount, which reads _userModel and
 * _streakCountLabel. ShowStreakCount either defers the animation until the entry group expands
 * (replayed in OnContentStateChanged), or shows the previous count, animates, and later lets
 * ShowLatestStreakCount write the current count. OnSpineComplete returns the Spine to a still
 * pose, and OnDisable cuts a running sequence short.
 */
using Spine;
using Spine.Unity;
using Facebook.Unity;
using QuabeRex;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LuckyStreakActivityEntry : ActivityEntry
{
    // Components
    private Text _streakCountLabel;
    private Text _timeLabel;
    private SkeletonGraphic _spine;
    private GameObject _status1;
    private GameObject _status2;
    public RectTransform icon;
    // Parameters
    private LuckyStreakActivityController _controller;
    private LuckyStreakActivityUserModel _userModel;
    /// <summary>
    /// Set when a streak animation is postponed because the group is collapsed;
    /// OnContentStateChanged replays it on expansion and then clears it.
    /// </summary>
    private bool _updateViewAfterShown = false;
    /// <summary>
    /// Whether the postponed replay should animate the increase; it is set only on the deferring
    /// path and cleared after the replay.
    /// </summary>
    private bool _streakCountAdd = false;
    /// <summary>
    /// Points at the most recently awakened entry; OnDestroy clears it only if it still points at
    /// this one.
    /// </summary>
    public static LuckyStreakActivityEntry Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public override void UpdateView(bool isCanShow)
    {
        // A rebuild ends the animation flag; ShowLatestStreakCount sets it back when it calls this
        // in the middle of an animation.
        isPlayingAnim = false;
        if (!isCanShow)
        {
            Hide(false);
            return;
        }
        bool isFirst = false;
        _controller = Singleton<ActivityManager>.Instance.GetController<LuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak, false);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel() as LuckyStreakActivityUserModel;
            if (_userModel != null)
            {
                // True only when GetStreakCount(true) reports 0 while the model holds exactly 1;
                // for example, 0 and 1 give true and the icon rests on still_1 instead of still_2.
                isFirst = _controller.GetStreakCount(true) == 0 && _userModel.streakCount == 1;
            }
            else
            {   // No user data
                Hide(false);
                return;
            }
            // Init components
            if (icon == null)
            {
                GameObject prefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreakMapIcon.prefab");
                if (prefab != null)
                {
                    icon = GameObject.Instantiate<GameObject>(prefab).GetComponent<RectTransform>();
                    icon.SetParent(GetContent());
                    icon.anchoredPosition3D = Vector3.zero;
                    icon.localEulerAngles = Vector3.zero;
                    icon.localScale = Vector3.one;
                    Transform spineTF = icon.Find("spine");
                    if (spineTF == null)
                        MTDebug.LogError("Can not find spine in Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreakMapIcon.prefab");
                    else
                        _spine = spineTF.gameObject.GetComponent<SkeletonGraphic>();
                    Transform status1TF = icon.Find("Status1");
                    if (status1TF == null)
                        MTDebug.LogError("Can not find Status1 in Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreakMapIcon.prefab");
                    else
                        _status1 = status1TF.gameObject;
                    Transform status2TF = icon.Find("Status2");
                    if (status2TF == null)
                        MTDebug.LogError("Can not find Status2 in Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreakMapIcon.prefab");
                    else
                        _status2 = status2TF.gameObject;
                    GetContent().GetComponent<HighLightButton>().InitTargetSpine();
                }
                else
                    MTDebug.LogError("Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreakMapIcon.prefab has downloaded but load failed!");
            }
            // The entry is shown only when the icon and all three parts exist; otherwise it hides
            // rather than show a partial icon.
            if (icon != null && _spine != null && _status1 != null && _status2 != null)
            {
                // Update View
                if (_userModel.streakCount > 0)
                {
                    _status1.SetActive(false);
                    _status2.SetActive(true);
                    // The labels are looked up on every update because the visible panel can
                    // change; GetTimeLabel hands the base class whichever time label belongs to
                    // the active panel.
                    _streakCountLabel = _status2.transform.Find("Text").gameObject.GetComponent<Text>();
                    _timeLabel = _status2.transform.Find("Time").gameObject.GetComponent<Text>();
                    if (isFirst)
                        _spine.AnimationState.SetAnimation(0, "still_1", false);
                    else
                        _spine.AnimationState.SetAnimation(0, "still_2", false);
                }                    
                else
                {
                    _status1.SetActive(true);
                    _status2.SetActive(false);
                    _streakCountLabel = null;
                    _timeLabel = _status1.transform.Find("Time").gameObject.GetComponent<Text>();
                    _spine.AnimationState.SetAnimation(0, "still_1", false);
                }                    
                Show();
            }
            else
                Hide(false);
        }
        else
        {
            Hide(false);
        }
    }

    /// <summary>
    /// When the count grew and the collapsed group holds more than one active entry, the animation
    /// is postponed and the label shows the previous count. Otherwise, if the count grew, it shows
    /// lastStreakCount, plays "strike" with a pulse (previous count above 0) or "in_1" (previous
    /// count 0), and writes the current count 0.5 s or 0.9 s later. Without growth it writes the
    /// current count at once.
    /// </summary>
    public void ShowStreakCount(bool streakCountAdd = false)
    {
        if (entryGroup.GetActiveEntriesCount() > 1 && entryGroup.contentState != MapButtonEntryGroupContent.State.Expanded && streakCountAdd)
        {
            isPlayingAnim = true;
            _updateViewAfterShown = true;
            _streakCountAdd = _streakCountAdd || streakCountAdd;
            if (_streakCountLabel != null)
                _streakCountLabel.text = LangConfig.Current.GetLangByKey("DailyEvent_Streak_Icon_Common") + _userModel.lastStreakCount.ToString();
            return;
        }            
        if (streakCountAdd)
        {
            if (_streakCountLabel != null)
            {
                isPlayingAnim = true;
                _streakCountLabel.text = LangConfig.Current.GetLangByKey("DailyEvent_Streak_Icon_Common") + _userModel.lastStreakCount.ToString();
                if (_spine != null)
                {
                    // The handler removes itself in OnSpineComplete, so it handles one completion
                    // per call.
                    _spine.AnimationState.Complete += OnSpineComplete;
                    // A zero default mix switches poses without blending from the still pose.
                    _spine.AnimationState.Data.DefaultMix = 0F;
                }
                if (_userModel.lastStreakCount > 0)
                {
                    if (_spine != null)
                        _spine.AnimationState.SetAnimation(0, "strike", false);
                    // Runs the button_Breathe curve once on the content for 0.7 s; OnDisable stops
                    // it and resets the content scale to one.
                    CurveTemplate curve = AssetUtility.CreateCurveTemplate("button_Breathe");
                    curve.target = GetContent();
                    curve.info.distanceX = 0F;
                    curve.info.distanceY = 0F;
                    curve.info.duration = 0.7F;
                    curve.info.loop = false;
                    curve.info.delay = 0F;
                    curve.isExecute = true;
                    // The method name string must match for OnDisable's IsInvoking and
                    // CancelInvoke to find this pending call.
                    Invoke("ShowLatestStreakCount", 0.5F);
                }
                else
                {
                    if (_spine != null)
                        _spine.AnimationState.SetAnimation(0, "in_1", false);
                    Invoke("ShowLatestStreakCount", 0.9F);
                }
            }
            else
                isPlayingAnim = false;
        }
        else
        {
            isPlayingAnim = false;
            ShowLatestStreakCount();
        }
    }
    
    /// <summary>
    /// Writes the current streak count after the animation delay. When the previous count was 0, it
    /// first rebuilds the view, so a streak going from 0 to 1 swaps Status1 for Status2 and the
    /// label then reads the prefix followed by 1.
    /// </summary>
    private void ShowLatestStreakCount()
    {
        // Update Status
        if (_userModel == null)
        {
            MTDebug.LogError("ShowLatestStreakCount but _userModel is null");
            isPlayingAnim = false;
            Hide(false);
            return;
        }
        if (_userModel.lastStreakCount == 0)
        {
            if (isPlayingAnim) {
                UpdateView(true);
                // UpdateView clears isPlayingAnim, so it is restored while the animation is still
                // running.
                isPlayingAnim = true; // correct playing animation status to keep entree group manage this entry
            }
            else
                UpdateView(true);
        }
        if (_userModel.streakCount > 0)
        {
            if (_streakCountLabel != null)
                _streakCountLabel.text = LangConfig.Current.GetLangByKey("DailyEvent_Streak_Icon_Common") + _userModel.streakCount.ToString();
            else
                MTDebug.LogError("ShowLatestStreakCount but _streakCountLabel is null");
        }
    }
    /// <summary>
    /// Runs once per hooked animation: it unhooks itself, rests on still_2 with an active streak or
    /// still_1 without one, and ends the animation flag.
    /// </summary>
    private void OnSpineComplete(TrackEntry trackEntry)
    {
        // Play Spine Effect
        _spine.AnimationState.Complete -= OnSpineComplete;
        if (_userModel == null)
        {
            isPlayingAnim = false;
            Hide(false);
            return;
        }
        if (_userModel.streakCount > 0)
            _spine.AnimationState.SetAnimation(0, "still_2", false);
        else
            _spine.AnimationState.SetAnimation(0, "still_1", false);
        isPlayingAnim = false;
    }

    public override void OnClick()
    {
        // Drops any callback waiting on the carriage's click animation so that it does not run
        // after this click.
        base.OnClick();
        if (LuckyStreakCarriage.instance != null)
            LuckyStreakCarriage.instance.onClickAnimComplete = null;
        // The main panel opens only while the activity period is Started and a popup manager
        // exists.
        if (_controller != null && PopupPanelManager.Current != null && _controller.GetPeriod() == ActivityPeriod.Started)
        {
            PopupPanelManager.Current.ShowLuckyStreakActivityMainUI("1");
            Tracker.Instance.TrackLSPanel("0", "1", _controller.GetConfig().Id.ToString());
        }
    }
    
    /// <summary>
    /// If the delayed count update is still pending, it is cancelled and run at once so the label
    /// does not keep the old count. The pulse curve is stopped, the content scale is restored, and
    /// the Spine tracks are cleared.
    /// </summary>
    private void OnDisable()
    {
        isPlayingAnim = false;
        if (IsInvoking("ShowLatestStreakCount"))
        {
            CancelInvoke("ShowLatestStreakCount");
            ShowLatestStreakCount();
        }
        CurveTemplate curveTemplate = GetContent().GetComponent<CurveTemplate>();
        if (curveTemplate != null)
        {
            curveTemplate.isExecute = false;
            GetContent().localScale = Vector3.one;
        }
        if (_spine != null)
        {
            _spine.AnimationState.ClearTracks();
            _spine.AnimationState.ResetComplete();
        }
    }

    public override void OnContentStateChanged(MapButtonEntryGroupContent.State fromState, MapButtonEntryGroupContent.State toState)
    {
        base.OnContentStateChanged(fromState, toState);
        // The postponed streak animation is replayed once, on expansion, and both flags are then
        // reset so later expansions do nothing.
        if (toState == MapButtonEntryGroupContent.State.Expanded && _updateViewAfterShown)
        {
            ShowStreakCount(_streakCountAdd);
            _updateViewAfterShown = false;
            _streakCountAdd = false;
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_LuckyStreak;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override Text GetTimeLabel()
    {
        return _timeLabel;
    }

    private void OnDestroy()
    {
        // The identity check keeps a newer entry's Instance from being cleared when an older one
        // is destroyed.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
