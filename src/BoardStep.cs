/// <summary>
/// Where the player is on the board game's board: still playing it, or at its end.
/// </summary>
public enum BoardStep
{
    Ready,
    Done
}
