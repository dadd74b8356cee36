using System.Collections.Generic;

/// <summary>
/// Keeps the chain views of the board by the cells they hold.
/// </summary>
public class ChainController
{
    private Dictionary<GridPosition, ChainView> _chains = new Dictionary<GridPosition, ChainView>();

    public void Add(GridPosition pos, ChainView view)
    {
        _chains[pos] = view;
    }

    public void Remove(GridPosition pos)
    {
        _chains.Remove(pos);
    }

    /// <summary>
    /// The chain holding a cell from from to to, or null.
    /// </summary>
    public ChainView GetChainViewByPos(GridPosition from, GridPosition to)
    {
        ChainView view;
        if (_chains.TryGetValue(from, out view) && view != null)
        {
            return view;
        }
        if (_chains.TryGetValue(to, out view) && view != null)
        {
            return view;
        }
        return null;
    }
}
