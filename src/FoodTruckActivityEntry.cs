/*
 * Shows or hides the truck event's map button through UpdateView. It keeps the user model for the
 * base class, which reads it through GetUserModel, and hands over the time label through
 * GetTimeLabel. The static Instance points at the entry that woke last, and only that same entry
 * clears it when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Map entry button of the ice cream truck event: the event icon and its countdown; a tap during
/// the event opens the truck's panel.
/// </summary>
public class FoodTruckActivityEntry : ActivityEntry
{
    public Image icon;
    public Text timeLabel;

    private FoodTruckActivityUserModel _userModel;

    public static FoodTruckActivityEntry Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    public override void UpdateView(bool isCanShow)
    {
        if (!isCanShow)
        {
            Hide();
            return;
        }

        ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_FoodTruck_B);
        if (controller == null)
        {
            Hide();
            return;
        }
        _userModel = controller.GetUserModel<FoodTruckActivityUserModel>();
        // The icon is loaded only while its sprite is empty, so a sprite set in the scene or by an
        // earlier call is kept.
        if (icon != null && icon.sprite == null)
        {
            icon.sprite = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(FoodTruckActivityController.ICON_IMG);
        }
        Show();
    }

    public override void OnClick()
    {
        base.OnClick();
        // A tap outside the started period still runs the base click but opens nothing.
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.DailyEvent_FoodTruck_B) == ActivityPeriod.Started)
        {
            PopupPanelManager.Current.ShowFoodTruckActivityMainUI(false);
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_FoodTruck_B;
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
