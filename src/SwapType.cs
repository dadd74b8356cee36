/// <summary>
/// What swapping two cells does. A swap of two bombs is named by its pair and valued
/// (combo of the stronger bomb) * 2 + (combo of the weaker), with element combos Cross 4,
/// Striped 8, Square 16 and Color 32; all pairs rank above the single kinds, and the value
/// also ranks swaps for the hint and the robot.
/// </summary>
public enum SwapType
{
    None = 0,
    Normal = 1,
    Striped_Normal = 2,
    Cross_Normal = 3,
    Square_Normal = 4,
    Color = 5,
    Cross_Cross = 12,
    Cross_Striped = 20,
    Striped_Striped = 24,
    Cross_Square = 36,
    Square_Striped = 40,
    Square_Square = 48,
    Color_Cross = 68,
    Color_Striped = 72,
    Color_Square = 80,
    Color_Color = 96,
}
