/// <summary>
/// Level groups with Main pinned at 0; Bonus through Other follow as 1 to 4.
/// </summary>
public enum LevelGroupType
{
    Main = 0,
    Bonus,
    BeachActivity,
    HalloweenActivity,
    Other,
}
