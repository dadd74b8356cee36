/*
 * Manages the Halloween activity's entry button. On its first successful UpdateView it loads and
 * instantiates the entry prefab once, reparents it into the entry content and caches the time
 * label and progress bar. Later calls refresh the progress bar to totalWinCount over the
 * configured level count. The entry is shown only when the activity controller exists and the icon
 * loaded. A click raises the enter-map event during the started-to-completed period.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class HalloweenActivityEntry : ActivityEntry
{
    /// <summary>
    /// Found inside the instantiated prefab, so it stays null until the icon has loaded.
    /// GetTimeLabel returns it to the base class.
    /// </summary>
    private Text timeLabel;
    private MaskedProgressBar progressBar;

    public static HalloweenActivityEntry Instance { get; private set; }

    ActivityController _controller;
    HalloweenActivityUserModel _userModel;
    ActivityConfig _config;
    GameObject _icon;

    long _lastTimeLeft = -1;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }


    public override void UpdateView(bool isCanShow)
    {
        if (!isCanShow)
        {
            this.Hide(false);
            return;
        }
        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.Halloween_Event_A);
        if (_controller != null)
        {
            _config = _controller.GetConfig();
            _userModel = _controller.GetUserModel<HalloweenActivityUserModel>();
            // The prefab is loaded only while no icon exists. If loading fails, the next
            // UpdateView tries again and the entry stays hidden.
            if (_icon == null)
            {
                var obj = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenEventEntry.prefab");
                if (obj != null)
                {
                    _icon = Instantiate(obj);
                    _icon.transform.SetParent(GetContent());
                    // Position, scale and rotation are reset after SetParent so the icon sits at
                    // the content's origin at unit scale.
                    _icon.transform.localPosition = Vector3.zero;
                    _icon.transform.localScale = Vector3.one;
                    _icon.transform.localEulerAngles = Vector3.zero;
                    timeLabel = _icon.transform.Find("Text").GetComponentInChildren<Text>();
                    progressBar = _icon.transform.Find("ProgressMask").GetComponent<MaskedProgressBar>();
                }
            }
            if (_userModel != null && progressBar != null)
            {
                // Progress is a 0-to-1 ratio when totalWinCount does not exceed levelCount. For
                // example, 6 wins out of 20 levels sets 0.3.
                progressBar.SetValueImmedia((float)_userModel.totalWinCount / HalloweenActivityConfig.Current.levelCount);
            }
        }
        if (_controller != null && _icon != null)
        {
            this.Show();
        }
        else
        {
            this.Hide(false);
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        // Whether the period falls in the started-to-completed range is decided by
        // ActivityManager.IsStarted2Completed. Outside that range only base.OnClick runs.
        if (ActivityManager.IsStarted2Completed(QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(this.GetActivityType())))
        {
            EventManager.ExecuteEvent("EnteryHalloweenActivityMap");
        }
    }

    protected override void ShowPreOpenPopup()
    {
        PopupPanelManager.Current.ShowHalloweenActivityPreIntroUI();
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Halloween_Event_A;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }

    void OnDestroy()
    {
        // Only clears the static reference if it still points to this entry, so a newer entry set
        // in a later Awake is kept.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
