/// <summary>
/// Target kinds beyond the board item kinds: POP marks a target that pops up during play and is
/// not shown in the level preview.
/// </summary>
public static class TargetType
{
    public const ItemType POP = (ItemType)(-1);
}
