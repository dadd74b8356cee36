/// <summary>
/// Why the board game gave the player a roll of the dice.
/// </summary>
public enum BoardGameActivityRollSource
{
    DailyLogin,
    PassLevel
}
