/// <summary>
/// Plank lying over a block of cells (colSpan x rowSpan from its row and col). It collects
/// Capacity elements of its target kind, then rolls away and frees the cells under it.
/// </summary>
public class PlankModel : ItemModel
{
    public int Index;
    public string TargetID = string.Empty;
    public ElementType TargetType;
    public ElementColor TargetColor;
    public int TargetSubType;
    public int Capacity;
    public int rowSpan = 1;
    public int colSpan = 1;

    public bool Covers(int cellRow, int cellCol)
    {
        return cellRow >= _row && cellRow < _row + rowSpan && cellCol >= _col && cellCol < _col + colSpan;
    }
}
