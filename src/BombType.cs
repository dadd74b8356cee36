/// <summary>
/// Kind of a bomb; the value is the bomb element's subType.
/// </summary>
public enum BombType
{
    None = 0,
    Horizontal = 1,
    Vertical = 2,
    Square = 3,
    Color = 4,
    Cross = 6,
}
