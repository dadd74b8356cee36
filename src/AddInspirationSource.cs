/// <summary>
/// Where inspiration of the time-limited decor activity comes from.
/// </summary>
public enum AddInspirationSource
{
    LevelWin,
    Award,
    Cheat
}
