/*
 * Decorates the map play button for the toy car activity. GetAssetPath returns a prefab path
 * numbered by the player's car id, so carId 3 gives ToyCarLvDecoIcon3, but only in period 1 with a
 * car chosen; in any other state it returns null. Instance is set in Awake and cleared in
 * OnDestroy.
 */
using UnityEngine;
using QuabeRex.UI;

public class ToyCarRacingActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    private GameObject _decoPrefab      = null;

    private GameObject _deco_n          = null;
    private GameObject _deco_b          = null;

    public static ToyCarRacingActivityLvBtnDeco Instance
    {
        get; private set;
    }

    protected void Awake()
    {
        Instance  = this;
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.ToyCarEvent;
    }

    protected override string GetAssetPath()
    {
        var userModel   = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
        if (userModel != null && userModel.period == 1 && userModel.carId>0)
        {
            return string.Format("Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarLvDecoIcon{0}.prefab",
                userModel.carId.ToString());
        }
        return null;
    }

    private void OnDestroy()
    {
        Instance  = null;
    }
}
