/*
 * Map entry button for the HappyCooking event. UpdateView looks up the event's controller and
 * takes its user model. On the first success it also instantiates the entry prefab under the
 * content holder and uses the first child Text as the time label. The entry is shown only when
 * both the controller and the icon exist, and clicking opens the main UI only while the event
 * period is Started. The static Instance is what BakeActivityController.GetEntry returns.
 */
using UnityEngine;
using UnityEngine.UI;

public class BakeActivityEntry : ActivityEntry
{
    private Text timeLabel;
    private BakeActivityUserModel _userModel;
    private GameObject _icon;

    public static BakeActivityEntry Instance { get; private set; }

    #region MonoBehaviour
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }
    #endregion

    public override void UpdateView(bool isCanShow)
    {
        if (!isCanShow)
        {
            Hide();
            return;
        }

        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.HappyCooking);
        if(controller != null)
        {
            _userModel = controller.GetUserModel<BakeActivityUserModel>();
            // The icon is built once; later updates only refresh the model reference.
            if (_icon == null)
            {
                GameObject prefab = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(BakeActivityController.ENTRY_PREFAB);
                if (prefab)
                {
                    _icon = GameObject.Instantiate(prefab);
                    _icon.transform.SetParent(GetContent());
                    _icon.transform.localPosition = Vector3.zero;
                    _icon.transform.localScale = Vector3.one;
                    _icon.transform.localEulerAngles = Vector3.zero;
                    timeLabel = _icon.transform.GetComponentInChildren<Text>();
                }
            }
        }

        if (controller != null && _icon != null)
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
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.HappyCooking) == ActivityPeriod.Started)
        {
            PopupPanelManager.Current.ShowBakeActivityMainUI(false);
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.HappyCooking;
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
        // Instance is cleared only if it still points here, so a newer entry that has already
        // woken up keeps its reference.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
