using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws a region of cells with smooth edges: every cell of the region gets the tile whose asset
/// id has a bit for each neighbour also in the region (1 up, 2 down, 4 left, 8 right).
/// </summary>
public abstract class BaseSmoothGrid
{
    private Dictionary<GridPosition, KeyValuePair<int, GameObject>> _tiles;

    protected abstract Transform Holder { get; }

    protected abstract string GetAssetPath(int assetID);

    protected abstract void PlayAnimation(GameObject obj);

    protected void Init()
    {
        _tiles = new Dictionary<GridPosition, KeyValuePair<int, GameObject>>();
    }

    /// <summary>
    /// Shows the tiles of the region made of cells; tiles of cells that left it are removed.
    /// </summary>
    public void Refresh(ICollection<GridPosition> cells)
    {
        List<GridPosition> gone = new List<GridPosition>();
        foreach (KeyValuePair<GridPosition, KeyValuePair<int, GameObject>> pair in _tiles)
        {
            if (!cells.Contains(pair.Key))
            {
                gone.Add(pair.Key);
            }
        }
        for (int i = 0; i < gone.Count; i++)
        {
            GameObject old = _tiles[gone[i]].Value;
            if (old != null)
            {
                AssetUtility.PoolDestroy(old, 0f);
            }
            _tiles.Remove(gone[i]);
        }
        foreach (GridPosition pos in cells)
        {
            int id = (cells.Contains(new GridPosition(pos.row + 1, pos.col)) ? 1 : 0)
                | (cells.Contains(new GridPosition(pos.row - 1, pos.col)) ? 2 : 0)
                | (cells.Contains(new GridPosition(pos.row, pos.col - 1)) ? 4 : 0)
                | (cells.Contains(new GridPosition(pos.row, pos.col + 1)) ? 8 : 0);
            KeyValuePair<int, GameObject> current;
            bool has = _tiles.TryGetValue(pos, out current);
            if (has && current.Key == id)
            {
                continue;
            }
            if (has && current.Value != null)
            {
                AssetUtility.PoolDestroy(current.Value, 0f);
            }
            GameObject tile = AssetUtility.InstantiatePrefab(GetAssetPath(id));
            if (tile == null)
            {
                _tiles.Remove(pos);
                continue;
            }
            tile.transform.SetParent(Holder, false);
            tile.transform.localPosition = new Vector3(pos.col, pos.row, 0f);
            PlayAnimation(tile);
            _tiles[pos] = new KeyValuePair<int, GameObject>(id, tile);
        }
    }
}
