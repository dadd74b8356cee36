/// <summary>
/// Where the energy box sends the player when it closes to open another box (tracked by name).
/// </summary>
public enum EnergyBoxGotoType
{
    Diamond,
    AskFriend,
}
