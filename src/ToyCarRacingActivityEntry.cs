/*
 * Drives the toy car activity's map entry button. It builds an icon from one of two prefabs,
 * depending on whether the player has joined with a car, and plays a collect effect on it.
 * UpdateView fetches the user model from the activity controller and rebuilds the icon only when
 * the period recorded in its name no longer matches. FlyPillow starts a chain: PlaySpine, then
 * OnSpineComplete, then Shake, then OnFlyPillowComplete, which clears isPlayingAnim and runs the
 * caller's callback. If the entry group is collapsed, the chain waits until OnContentStateChanged
 * reports Expanded. OnDisable and OnDestroy end a running chain early.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.UI;
using Spine.Unity;
using System;

public class ToyCarRacingActivityEntry : ActivityEntry
{
    private GameObject _icon             = null;
    private Text _timeLabel              = null;
    private SkeletonGraphic _spine       = null;
    private Text _spineLabel             = null;

    /// <summary>
    /// 活动进行时数据
    /// </summary>
    private ToyCarRacingActivityUserModel _userModel     = null;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this object. The map
    /// controller forwards clicks through it.
    /// </summary>
    public static ToyCarRacingActivityEntry Instance
    {
        get; private set;
    }
    
    /// <summary>
    /// Set when FlyPillow has to wait for the group to expand; OnContentStateChanged reads it and
    /// resets it.
    /// </summary>
    private bool _playCollectAnimAfterShown     = false;
    private int _collectCountAfterShown         = 0;
    public override ActivityType GetActivityType()
    {
        return ActivityType.ToyCarEvent;
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public override void UpdateView(bool isCanShow)
    {
        // A refresh drops any running-animation flag before the view is rebuilt.
        isPlayingAnim = false;
        if (!isCanShow)
        {
            Hide();
            return;
        }


        var mgr                 = QuabeRex.Singleton<ActivityManager>.Instance;
        ActivityController acr  = mgr.GetController(ActivityType.ToyCarEvent);
        if (acr != null)
        {
            _userModel        = acr.GetUserModel() as ToyCarRacingActivityUserModel;
            // The icon's name records which variant was built, "1" or "0" as set below. When it
            // differs from the current period as text, the icon is destroyed so the next block
            // rebuilds it.
            if (_icon !=null && _icon.name != _userModel.period.ToString())
            {
                DestroyImmediate(_icon);
            }
            if (_icon ==null)
            {
                // The joined variant needs period 1 and a chosen car. Every other case gets the
                // not-joined prefab.
                if(_userModel.period == 1 && _userModel.carId > 0)
                {
                    var prefab  = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarEntry_Join.prefab");
                    if (prefab != null)
                    {
                        _icon       = Instantiate(prefab);
                        _icon.name  = "1";

                        // Looks up Icon/spine1..5 and Icon/Text1..5 and hides every one found.
                        // Only the pair whose index equals carId is kept for the effect, so a
                        // carId above 5 leaves no spine to play.
                        for (int i = 1; i <= 5 ;i++)
                        {
                            Transform spineChild    = _icon.transform.Find("Icon/spine" + i);
                            Transform label         = _icon.transform.Find("Icon/Text" + i);
                            if (spineChild != null)
                            {
                                spineChild.gameObject.SetActive(false);
                                if (i == _userModel.carId) { _spine = spineChild.GetComponent<SkeletonGraphic>(); }
                            }
                            if (label != null)
                            {
                                label.gameObject.SetActive(false);
                                if (i == _userModel.carId) {_spineLabel = label.GetComponent<Text>(); }
                            }
                        }
                    }

                }
                else
                {
                    var prefab  = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarEntry_NoJoin.prefab");
                    if (prefab != null)
                    {
                        _icon       = Instantiate(prefab);
                        _icon.name  = "0";
                    }
                }
                if (_icon != null)
                {
                    // The local transform is reset after parenting so the icon sits at the content
                    // origin at unit scale with no rotation.
                    _icon.transform.SetParent(GetContent());
                    _icon.transform.localPosition  = Vector3.zero;
                    _icon.transform.localScale     = Vector3.one;
                    _icon.transform.localEulerAngles = Vector3.zero;

                    Transform time      = _icon.transform.Find("Icon/Text");
                    if (time != null)
                    {
                        _timeLabel      = time.GetComponent<Text>();
                    }
                }
            }

        }

        // The entry shows only when both a model and an icon exist. A missing controller or prefab
        // hides it.
        if (_userModel != null && _icon != null)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        OnClicked();
    }

    public void OnClicked()
    {
        // Acts only while the activity is Started and Normal. Period 0 opens the intro, any other
        // period opens the main panel, and each path sends a tracking event with the activity
        // config id.
        if (_userModel != null && QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(GetActivityType()) == ActivityPeriod.Started &&
            QuabeRex.Singleton<ActivityManager>.Instance.GetStatus(GetActivityType()) == ActivityStatus.Normal)
        {
            if (_userModel.period == 0)
            {
                PopupPanelManager.Current.ShowToyCarRacingActivityIntroUI();

                Tracker.Instance.TrackToyCarPanel("1", "0",
                    QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());
            }
            else
            {
                PopupPanelManager.Current.ShowToyCarRacingActivityMainUI();

                Tracker.Instance.TrackToyCarMainPanel("1",
                    QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString()
                    , _userModel.timeLeft.ToString(), _userModel.score.ToString());
            }
            
        }
    }

    public override void OnContentStateChanged(MapButtonEntryGroupContent.State fromState, MapButtonEntryGroupContent.State toState)
    {
        base.OnContentStateChanged(fromState, toState);

        // Resumes a deferred effect once the group has expanded, using the count and callback that
        // FlyPillow stored.
        if (toState == MapButtonEntryGroupContent.State.Expanded && _playCollectAnimAfterShown)
        {
            FlyPillow(_pillowFlyCount, _onFlyPillowComplete);
            _playCollectAnimAfterShown = false;
        }
    }

    private void OnDisable()
    {
        // Skips the rest of the animation so the chain can still reach OnFlyPillowComplete.
        if (isPlayingAnim)
        {
            OnSpineComplete(null);
        }
    }

    private void OnDestroy()
    {
        // Goes straight to completion, which cancels any pending Invoke and runs the stored
        // callback.
        if (isPlayingAnim)
        {
            OnFlyPillowComplete();
        }
        if (Instance == this)
        {
            Instance = null;
        }
    }
    
    private int _pillowFlyCount = 0;
    private Action _onFlyPillowComplete = null;
    public void FlyPillow(int pillowCount, Action onComplete = null)
    {
        // Stored for a deferred start. A second call before completion overwrites the first
        // callback.
        _pillowFlyCount         = pillowCount;
        _onFlyPillowComplete    = onComplete;

        // Without an active object or a car spine, nothing is animated and the chain jumps to
        // OnSpineComplete, which still ends in the callback.
        if (gameObject.activeInHierarchy && _spine != null)
        {
            isPlayingAnim = true;
            
            // 添加特效流程：如果入口列表没有展开，展开列表，飞枕头在列表展开之后做，
            if (entryGroup.GetActiveEntriesCount() > 1 &&
                entryGroup.contentState != MapButtonEntryGroupContent.State.Expanded)
            {
                // Deferral happens only when more than one entry is active and the group is not
                // Expanded; a lone entry plays at once.
                _playCollectAnimAfterShown  = true;
            }
            else
            {
                PlaySpine();
            }
        }
        else
        {
            OnSpineComplete(null);
        }
    }

    private void PlaySpine()
    {
        if (_spineLabel != null)
        {
            _spineLabel.gameObject.SetActive(true);
            // The label shows the count passed to FlyPillow, for example "+3".
            _spineLabel.text = "+" + _pillowFlyCount;
        }
        if (_spine != null)
        {
            _spine.gameObject.SetActive(true);
            _spine.AnimationState.ResetComplete();
            _spine.AnimationState.ClearTracks();
            _spine.AnimationState.Complete += OnSpineComplete;
            // strike plays on track 0 without looping, so Complete fires once at its end and leads
            // into OnSpineComplete.
            _spine.AnimationState.SetAnimation(0, "strike", false);
        }
    }


    /// <summary>
    /// Also called with null from FlyPillow and OnDisable; trackEntry is not used.
    /// </summary>
    private void OnSpineComplete(Spine.TrackEntry trackEntry)
    {
        if (_spine != null)
        {
            _spine.AnimationState.ResetComplete();
            _spine.gameObject.SetActive(false);
        }
        if (_spineLabel != null)
        {
            _spineLabel.gameObject.SetActive(false);
        }
        Shake();
    }

    private void Shake()
    {
        if (gameObject != null && gameObject.activeInHierarchy)
        {
            // Plays a 0.4 s breathe curve on the content with no movement.
            CurveTemplate curve         = AssetUtility.CreateCurveTemplate("button_Breathe");
            curve.target                = GetContent();
            curve.info.distanceX        = 0;
            curve.info.distanceY        = 0;
            curve.info.duration         = 0.4f;
            curve.info.loop             = false;
            curve.info.delay            = 0;

            curve.isExecute         = true;
            // Completion is scheduled 0.5 s later by method name, so renaming OnFlyPillowComplete
            // breaks this call.
            Invoke("OnFlyPillowComplete", 0.5f);
        }
        else
        {
            OnFlyPillowComplete();
        }
    }
    
    private void OnFlyPillowComplete()
    {
        // CancelInvoke drops the scheduled call when this runs early, such as from OnDestroy. The
        // callback is nulled after it runs so a later completion does not repeat it.
        CancelInvoke("OnFlyPillowComplete");
        isPlayingAnim = false;
        if (_onFlyPillowComplete != null)
        {
            _onFlyPillowComplete();
            _onFlyPillowComplete = null;
        }
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override Text GetTimeLabel()
    {
        return _timeLabel;
    }
}
