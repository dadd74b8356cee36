using UnityEngine;

/// <summary>
/// Places the ice cream truck icon on the map level button while the event is active.
/// </summary>
public class FoodTruckActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static FoodTruckActivityLvBtnDeco Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_FoodTruck_B;
    }

    protected override string GetAssetPath()
    {
        return FoodTruckActivityController.LV_BTN_IMG;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
