/// <summary>
/// Where a loop list puts the item it focuses on: at the start, the centre or the end of the view.
/// </summary>
public enum AlignType
{
    AlignStart,
    AlignCenter,
    AlignEnd,
}
