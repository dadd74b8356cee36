/*
 * Map play-button decoration for the HappyCooking event. It supplies the level-icon asset path and
 * exposes the latest awoken instance through Instance, which the controller returns.
 */
using UnityEngine;

public class BakeActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static BakeActivityLvBtnDeco Instance { get; private set; }

    #region MonoBehaviour
    protected void Awake()
    {
        Instance = this;
    }
    #endregion

    protected override ActivityType GetActivityType()
    {
        return ActivityType.HappyCooking;
    }

    protected override string GetAssetPath()
    {
        return BakeActivityController.LV_BTN_IMG;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

}
