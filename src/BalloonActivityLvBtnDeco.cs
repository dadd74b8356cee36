/*
 * Decorates the map play button with the balloon activity's level icon by giving the base
 * decorator its activity type and icon path, and exposes the live instance through a static
 * property.
 */
using UnityEngine;
using UnityEngine.UI;

public class BalloonActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static BalloonActivityLvBtnDeco Instance
    {
        get;
        private set;
    }

    protected void Awake()
    {
        BalloonActivityLvBtnDeco.Instance = this;
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Balloon_A;
    }

    protected override string GetAssetPath()
    {
        return "Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonLevelIcon.png";
    }

    private void OnDestroy()
    {
        BalloonActivityLvBtnDeco.Instance = null;
    }
}
