/// <summary>
/// Whether the levels being played count for the play tracking; test levels from the level
/// editor are played with it off.
/// </summary>
public class GamePlayTracker : QuabeRex.Singleton<GamePlayTracker>
{
    public bool active = true;
}
