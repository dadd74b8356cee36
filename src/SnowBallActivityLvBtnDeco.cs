/*
 * Supplies the snowball activity's type and its level-icon asset path to the
 * ActivityMapPlayBtnDeco base. Exposes the live instance statically and clears it on destroy.
 */
using UnityEngine;

/// <summary>
/// 雪球活动 关卡入口装饰处理
/// </summary>
public class SnowBallActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static SnowBallActivityLvBtnDeco Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.SnowballEvent;
    }

    protected override string GetAssetPath()
    {
        return "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBall_LevelIcon.png";
    }
}
