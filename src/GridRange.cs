/// <summary>
/// Rectangle of board cells, bounds included.
/// </summary>
public class GridRange
{
    public int minRow;
    public int maxRow;
    public int minCol;
    public int maxCol;

    public GridRange(int minRow, int maxRow, int minCol, int maxCol)
    {
        this.minRow = minRow;
        this.maxRow = maxRow;
        this.minCol = minCol;
        this.maxCol = maxCol;
    }

    /// <summary>
    /// All four bounds are inclusive. A range with rows 0-4 and cols 0-2 contains (4, 2) but not
    /// (5, 0).
    /// </summary>
    public bool Contains(int row, int col)
    {
        return row >= minRow && row <= maxRow && col >= minCol && col <= maxCol;
    }
}
