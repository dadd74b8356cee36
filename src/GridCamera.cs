using UnityEngine;

/// <summary>
/// Frame of the level camera over the board: viewport is the area of the board's active cells in
/// board units, centred where the board's effects play.
/// </summary>
public class GridCamera : MonoBehaviour
{
    public GridViewport viewport = new GridViewport();

    public void Fit(GridModel grid)
    {
        GridRange range = grid.activeRange;
        viewport.width = range.maxCol - range.minCol + 1;
        viewport.height = range.maxRow - range.minRow + 1;
        viewport.centerX = (range.minCol + range.maxCol) * 0.5f;
        viewport.centerY = (range.minRow + range.maxRow) * 0.5f;
    }
}
