/// <summary>
/// What the player spent coins on, as reported to tracking.
/// </summary>
public enum UseCashSourceType
{
    Cheat,
    EnergyBuy,
    PropBuy,
    AddFiveMoves,
    BuildingSpeedUp,
    ChangeSkin,
    BeachActivityEnergyBuy,
    HalloweenActivityEnergyBuy,
}
