/*
 * Shows and drives the time-limited decor activity's entry icon. UpdateView looks up the activity
 * controller and user model, builds the icon from a prefab the first time it can and keeps it,
 * then shows the entry only when both controller and icon exist. A click while the activity is
 * started enters the first configured unlock house. PlayAddInspirationAnim runs a timed "+N" popup
 * on the icon and passes the same amount to the inspiration view. The static Instance points at
 * the most recently awakened entry.
 */
using System.Collections;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class TimeLimitedDecorActivityEntry : ActivityEntry
{
    /// <summary>
    /// Its alpha decides where the "+N" popup starts: above 0.1 the popup is moved onto this
    /// image's world position.
    /// </summary>
    [SerializeField] private Image _arrowImage;

    private Transform _addInspirationAnimTrans;
    private Text _textAddInspiration;

    private Text _timeLabel;
    private GameObject _icon;
    
    private TimeLimitedDecorActivityController _controller;
    private TimeLimitedDecorActivityUserModel _userModel;
    
    /// <summary>
    /// Cached wait, created on the first popup and reused for every later one.
    /// </summary>
    private WaitForSeconds _waitAnim;
    
    public static TimeLimitedDecorActivityEntry Instance { get; private set; }


    protected override void Awake()
    {
        base.Awake();

        Instance = this;
    }

    public override void UpdateView(bool isCanShow)
    {
        if (!isCanShow)
        {
            Hide(false);
            return;
        }

        // Looked up on every call; with no controller the entry hides, but _userModel keeps
        // whatever an earlier call stored.
        _controller = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel<TimeLimitedDecorActivityUserModel>();
            // The icon is built once and kept; later calls only reuse it.
            if (_icon == null)
            {
                var iconPrefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedEntry.prefab");
                if (iconPrefab != null)
                {

                    _icon = UnityEngine.Object.Instantiate(iconPrefab);
                    _icon.transform.SetParent(GetContent());
                    _icon.transform.localPosition = Vector3.zero;
                    _icon.transform.localScale = Vector3.one;
                    _icon.transform.localEulerAngles = Vector3.zero;

                    // The label sits below the child named "Text" and is what GetTimeLabel hands
                    // to the base class.
                    _timeLabel = _icon.transform.Find("Text").GetComponentInChildren<Text>();

                    // The "Snow" child holds the "+N" popup; it starts hidden, and the popup
                    // coroutine needs both it and its Text.
                    _addInspirationAnimTrans = _icon.transform.Find("Snow");
                    if (_addInspirationAnimTrans != null)
                    {
                        _addInspirationAnimTrans.gameObject.SetActive(false);
                        _textAddInspiration = _addInspirationAnimTrans.GetComponentInChildren<Text>();
                    }
                }
            }
        }

        if (_controller != null && _icon != null)
        {
            Show();
        }
        else
        {
            Hide(false);
        }
    }

    public override void OnClick()
    {
        base.OnClick();

        // A house is entered only while the activity is in the Started period and the config lists
        // at least one unlock house; otherwise the click does only the base handling.
        if (_controller != null && _userModel != null
                                && _controller.GetPeriod() == ActivityPeriod.Started
                                && _controller.GetConfig().UnlockHouseIds != null
                                && _controller.GetConfig().UnlockHouseIds.Length > 0)
        {
            var houseId = _controller.GetConfig().UnlockHouseIds[0];
            TimeLimitedDecorHouseUserDataModel.EnterHouseScene(houseId, EnterTLDActivityHouseSource.ActivityEntry);
        }
    }
    
    /// <summary>
    /// Empty override, so this entry opens no pre-open popup.
    /// </summary>
    protected override void ShowPreOpenPopup()
    {
    }
    
    public override ActivityType GetActivityType()
    {
        return ActivityType.TimeLimitedDecor;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override Text GetTimeLabel()
    {
        return _timeLabel;
    }

    void OnDestroy()
    {
        // Cleared only when this is still the registered entry, so destroying an older entry
        // leaves a newer one in place.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Requires UpdateView to have built the icon with its "Snow" child, since the coroutine uses
    /// that transform and its Text without checks.
    /// </summary>
    public void PlayAddInspirationAnim(int delta)
    {
        StartCoroutine(HideAddInspirationAnimCoroutine(delta));
    }

    IEnumerator HideAddInspirationAnimCoroutine(int delta)
    {
        // The popup starts at the icon's origin unless the arrow image is visible, in which case
        // it starts on the arrow.
        _addInspirationAnimTrans.localPosition = Vector3.zero;
        if (_arrowImage.color.a > 0.1f)
        {
            _addInspirationAnimTrans.position = _arrowImage.transform.position;
        }

        var animDuration = 1.9f;

        var propertyView = UserInfo.Current.currShowingStarPropertyView as TimeLimitedDecoActivityInspirationPropertyView;
        if (propertyView != null)
        {
            // The same 1.9 s and delta go to the inspiration view when it is the one now showing;
            // e.g. delta 5 shows "+5" here and a delayed +5 there.
            propertyView.AddDelayInfo(animDuration, delta, false);
        }

        _textAddInspiration.text = "+" + delta;
        // Turning the popup off and on again re-runs OnEnable, so a popup already showing starts
        // over.
        _addInspirationAnimTrans.gameObject.SetActive(false);
        _addInspirationAnimTrans.gameObject.SetActive(true);
        if (_waitAnim == null)
        {
            _waitAnim = new WaitForSeconds(animDuration);
        }
        yield return _waitAnim;
        _addInspirationAnimTrans.gameObject.SetActive(false);
    }
}
