/// <summary>
/// What the player spent stars on, as reported to tracking.
/// </summary>
public enum UseStarSourceType
{
    Cheat,
    Task,
}
