/*
 * Activity-list entry for the beach event. UpdateView hides the entry unless it may show and the
 * event controller exists. It loads and parents the icon prefab only once, and shows the entry
 * only when both the controller and the icon are present. The cached user model and the icon's
 * Text reach the base class through the two overrides. A tap opens the event map while the period
 * lies between started and completed.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class BeachActivityEntry : ActivityEntry
{
    /// <summary>
    /// Set in Awake, and cleared in OnDestroy only if it still refers to this entry, so a newer
    /// entry's reference survives.
    /// </summary>
    public static BeachActivityEntry Instance { get; private set; }

    private Text timeLabel;
    
    private BeachActivityUserModel _userModel;

    private GameObject _icon;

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

        ActivityController ctrl = Singleton<ActivityManager>.Instance.GetController(ActivityType.Summer_Event_A, false);

        if (ctrl != null)
        {
            _userModel = ctrl.GetUserModel<BeachActivityUserModel>();

            if (_icon == null)
            {
                GameObject icon = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/BeachPartyEvent/BeachPartyEntryIcon.prefab");
                if (icon != null)
                {
                    // The copy is parented to the entry's content and its local position, scale
                    // and rotation are reset. Its first child Text becomes the time label.
                    _icon = GameObject.Instantiate(icon);
                    _icon.transform.SetParent(GetContent());
                    _icon.transform.localPosition = Vector3.zero;
                    _icon.transform.localScale = Vector3.one;
                    _icon.transform.localEulerAngles = Vector3.zero;
                    timeLabel = _icon.transform.GetComponentInChildren<Text>();
                }
            }
        }

        if (ctrl != null && _icon != null)
        {
            Show();
        }
        else
            Hide(false);
    }

    public override void OnClick()
    {
        base.OnClick();
        if(ActivityManager.IsStarted2Completed(Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.Summer_Event_A)))
        {
            EventManager.ExecuteEvent("EnteryBeachActivityMap");
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Summer_Event_A;
    }

    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }
    
    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
