/// <summary>
/// The side of the board game's square track a cell lies on, named after where it runs.
/// </summary>
public enum BoardGameActivitySideType
{
    RightUp,
    LeftUp,
    RightBottom,
    LeftBottom
}
