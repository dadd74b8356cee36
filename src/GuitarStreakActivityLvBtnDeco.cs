/// <summary>
/// Level button decoration for the guitar streak daily event that gives its base class the activity
/// type and the level icon path, and exposes the most recently awakened instance through Instance.
/// </summary>
public class GuitarStreakActivityLvBtnDeco : ActivityMapPlayBtnDeco
{
    public static GuitarStreakActivityLvBtnDeco Instance { get; private set; }


    #region 生命周期


    void Awake ()
    {
        Instance = this;
    }

    void OnDestroy ()
    {
        Instance = null;
    }


    #endregion 生命周期


    
    #region 功能点


    protected override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_GuitarStreak;
    }


    protected override string GetAssetPath()
    {
        return "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreak_LevelIcon.png";
    }
    

    #endregion 功能点
}
