/// <summary>
/// The daily bonus panel as the asset bundle's prefab holds it; it is the same panel as
/// HopUIDailyBonus, which the Resources prefab holds.
/// </summary>
public class DailyBonusBox : HopUIDailyBonus
{
}
