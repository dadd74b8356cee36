/// <summary>
/// Kind of a cell addition, the layer under the element; the number is stored in the level tables.
/// </summary>
public enum AdditionType
{
    None = 0,
    IceLayer,
    Tiles,
    Cloud,
    RedCarpet,
}
