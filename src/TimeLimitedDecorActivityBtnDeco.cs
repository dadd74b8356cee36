/*
 * Supplies the map play-button decoration for the time-limited decor activity: its activity type
 * and icon asset path, plus a static Instance that Awake sets and OnDestroy clears.
 */
using QuabeRex;

public class TimeLimitedDecorActivityBtnDeco : ActivityMapPlayBtnDeco
{
    public static TimeLimitedDecorActivityBtnDeco Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.TimeLimitedDecor;
    }
    
    protected override string GetAssetPath()
    {
        return "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedLvDecoIcon.png";
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
