/// <summary>
/// Two level-start goto targets: Energy at 0 and PropBuy at 1.
/// </summary>
public enum LevelStartGotoType
{
    Energy,
    PropBuy
}
