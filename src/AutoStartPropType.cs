/// <summary>
/// Bombs an activity places on the board at the start of a level; EMPTY is none.
/// </summary>
public enum AutoStartPropType
{
    EMPTY = 0,
    Line_H,
    Line_V,
    Square,
    ColorBomb,
}
