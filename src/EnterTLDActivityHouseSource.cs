/// <summary>
/// From where the player enters a house of the time-limited decor activity.
/// </summary>
public enum EnterTLDActivityHouseSource
{
    ActivityEntry,
    HouseBrief,
    MultiHouseUI,
    LevelComplete
}
