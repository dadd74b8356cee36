using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the pieces that sit on the corners between cells around a group of items of one kind
/// (e.g. the foam around cotton candy). Each corner point gets the piece whose id has a bit for
/// every one of its four cells holding such an item: 1 bottom-left, 2 bottom-right, 4 top-left,
/// 8 top-right.
/// </summary>
public abstract class CornerItemChecker
{
    protected GridModel _grid;

    private Dictionary<GridPosition, KeyValuePair<int, GameObject>> _items = new Dictionary<GridPosition, KeyValuePair<int, GameObject>>();

    public CornerItemChecker(GridModel grid)
    {
        _grid = grid;
    }

    public abstract ElementType BundleType();

    public abstract bool VerifyCornerItem(int row, int col);

    public abstract GameObject CreateCornerItem(int id);

    /// <summary>
    /// Brings the corner pieces under holder up to date with the board; the point (row, col) is the
    /// lower-left corner of cell (row, col).
    /// </summary>
    public void Refresh(Transform holder)
    {
        for (int r = 0; r <= _grid.rowSpan; r++)
        {
            for (int c = 0; c <= _grid.colSpan; c++)
            {
                int id = (VerifyCornerItem(r - 1, c - 1) ? 1 : 0)
                    | (VerifyCornerItem(r - 1, c) ? 2 : 0)
                    | (VerifyCornerItem(r, c - 1) ? 4 : 0)
                    | (VerifyCornerItem(r, c) ? 8 : 0);
                GridPosition pos = new GridPosition(r, c);
                KeyValuePair<int, GameObject> current;
                bool has = _items.TryGetValue(pos, out current);
                if (has && current.Key == id)
                {
                    continue;
                }
                if (has && current.Value != null)
                {
                    AssetUtility.PoolDestroy(current.Value, 0f);
                }
                _items.Remove(pos);
                if (id == 0)
                {
                    continue;
                }
                GameObject item = CreateCornerItem(id);
                if (item == null)
                {
                    continue;
                }
                item.transform.SetParent(holder, false);
                item.transform.localPosition = new Vector3(c - 0.5f, r - 0.5f, 0f);
                _items[pos] = new KeyValuePair<int, GameObject>(id, item);
            }
        }
    }
}
