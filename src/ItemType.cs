/// <summary>
/// The kind of board item a level target counts; the number is stored in the level table.
/// </summary>
public enum ItemType
{
    Element,
    Obstacle,
    Addition,
    Collection,
}
