using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// A wishing tree table (KeyWishingTreeConfEnum columns): the tree's growth stages by visit count.
/// Ribbons count on within one tree version and start again at 0 on a new version.
/// </summary>
public abstract class WishingTreeConfig
{
    protected List<WishingTreeConfigItem> _items = new List<WishingTreeConfigItem>();

    protected abstract string ConfName
    {
        get;
    }

    public void Init()
    {
        _items = new List<WishingTreeConfigItem>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(ConfName);
        if (rows == null)
        {
            MTDebug.LogError(ConfName + "::Init: Config is null.");
            return;
        }
        foreach (MTJSONObject row in rows.Values)
        {
            _items.Add(new WishingTreeConfigItem(row));
        }
        _items.Sort((a, b) => a.maxTaps.CompareTo(b.maxTaps));
        for (int i = 1; i < _items.Count; i++)
        {
            WishingTreeConfigItem last = _items[i - 1];
            WishingTreeConfigItem item = _items[i];
            item.minTaps = last.maxTaps;
            if (item.treeVersion == last.treeVersion)
            {
                item.realRibbonCountMin = last.realRibbonCountMin + (last.maxTaps - last.minTaps) / last.tapsPerRibbon;
            }
        }
    }

    /// <summary>
    /// The stage the visit count falls in (minTaps &lt;= taps &lt; MaxTaps); the last stage for more
    /// visits. Null when the table is empty.
    /// </summary>
    public WishingTreeConfigItem GetCurTreeConfigItem(int taps)
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if (taps < _items[i].maxTaps)
            {
                return _items[i];
            }
        }
        return _items.Count > 0 ? _items[_items.Count - 1] : null;
    }
}
