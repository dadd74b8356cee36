/*
 * Decorates the map play button for the lucky streak event by giving the base class its activity
 * type and icon asset path; Awake publishes the component as a static Instance, and OnDestroy
 * clears it.
 */
using UnityEngine;

public class LuckyStreakActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static LuckyStreakActivityLvBtnDeco Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_LuckyStreak;
    }
    protected override string GetAssetPath()
    {
        return "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_LevelIcon.png";
    }
    private void OnDestroy()
    {
        Instance = null;
    }
}
