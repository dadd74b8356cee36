/// <summary>
/// A cell position of the board: row 0 is the bottom row, col 0 the left column.
/// </summary>
public struct GridPosition
{
    public int row;
    public int col;

    public GridPosition(int row, int col)
    {
        this.row = row;
        this.col = col;
    }

    public override string ToString()
    {
        return "(" + row + "," + col + ")";
    }
}
