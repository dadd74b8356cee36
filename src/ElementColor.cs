/// <summary>
/// Colour of a board element; the number is stored in the level tables. None is colourless, the
/// six plain colours follow, MagicMirror marks the mirror jelly.
/// </summary>
public enum ElementColor
{
    None = 0,
    Red,
    Yellow,
    Blue,
    Green,
    Purple,
    Orange,
    MagicMirror,
}
