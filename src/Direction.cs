/// <summary>
/// A side of a cell; the number is stored in the level tables.
/// </summary>
public enum Direction
{
    None = 0,
    Up,
    Down,
    Left,
    Right,
}
