/// <summary>
/// The part of the board a grid camera frames, in board units (cell (row, col) at (col, row)).
/// </summary>
public class GridViewport
{
    public float centerX;
    public float centerY;
    public float width;
    public float height;
}
