/// <summary>
/// Layers of the grid view that hold the views of one kind of board item.
/// </summary>
public enum GridHolderType
{
    Cell,
    Addition,
    RedCarpet,
    Element,
    Obstacle,
    Effect,
}
