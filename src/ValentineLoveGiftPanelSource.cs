/// <summary>
/// From where the valentine love gift panel was opened; tracked by its number.
/// </summary>
public enum ValentineLoveGiftPanelSource
{
    HappyCornerPanelPop = 0,
    Icon,
    BirdCage,
    SalePanel
}
