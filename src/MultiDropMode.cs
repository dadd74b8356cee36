using System.Collections.Generic;
using System.Text;

/// <summary>
/// Record of how the generators dropped elements in this level: how many each generator cell has
/// dropped, shown by the cheat panel.
/// </summary>
public class MultiDropMode
{
    private Dictionary<GridPosition, int> _drops = new Dictionary<GridPosition, int>();
    private int _total;

    public void RecordDrop(CellModel generatorCell)
    {
        int count;
        _drops.TryGetValue(generatorCell.pos, out count);
        _drops[generatorCell.pos] = count + 1;
        _total++;
    }

    public string GetDebugInfo()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("Drops: ").Append(_total);
        foreach (KeyValuePair<GridPosition, int> pair in _drops)
        {
            builder.Append('\n').Append(pair.Key).Append(": ").Append(pair.Value);
        }
        return builder.ToString();
    }
}
