/*
 * Checks corner cells for cotton candy: a cell qualifies only when the grid returns an active cell
 * that holds a cotton-candy element.
 */
using UnityEngine;
public class FoamCornerItemChecker : CornerItemChecker
{
    public FoamCornerItemChecker(GridModel grid) : base(grid)
    {
    }

    public override ElementType BundleType()
    {
        return ElementType.CottonCandy;
    }

    public override bool VerifyCornerItem(int row, int col)
    {
        CellModel cm = _grid.GetActiveCellAt(row, col);
        if (cm != null && cm.HasElement() && cm.element.isCottonCandy)
        {
            return true;
        }
        return false;
    }

    public override GameObject CreateCornerItem(int id)
    {
        // The id is appended as is, so id 3 loads "Level/Foam/Foam3".
        string path = "Level/Foam/Foam" + id;
        return AssetUtility.InstantiatePrefab(path, true, true);
    }
}
