/*
 * Loads the PropConf table into a list of PropItem rows, one per config entry, behind a lazily
 * created single instance. Every query scans that list for the first row matching both id and
 * kind. A missing row gives null, 0 or locked. Until Init has run the list is empty, so lookups
 * report no row.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The prop table (PropConf): unlock levels, initial amounts and shop packs of the boosters and
/// in-level props.
/// </summary>
public class PropConfig
{
    private static PropConfig _instance;
    public static PropConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PropConfig();
            }
            return _instance;
        }
    }

    private List<PropItem> _items = new List<PropItem>();

    private PropConfig()
    {
    }

    public void Init()
    {
        // The list is replaced before reading, so calling Init again drops the old rows, and a
        // missing config leaves the list empty.
        _items = new List<PropItem>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(PropConfEnumsFileEnum.PropConf.ToString());
        if (rows == null)
        {
            MTDebug.LogError("PropConfig::Init: Config is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            _items.Add(new PropItem(row.Key, row.Value));
        }
    }

    /// <summary>
    /// The row of a prop; type is PropItem.TYPE_START_PROP or TYPE_GAME_PROP. Null when there is
    /// none.
    /// </summary>
    public PropItem GetPropPayItem(int id, int type)
    {
        for (int i = 0; i < _items.Count; i++)
        {
            // Matching on type as well as id keeps a StartPropType and a PropsType with the same
            // number apart; with duplicate rows the first loaded wins.
            if (_items[i].id == id && _items[i].type == type)
            {
                return _items[i];
            }
        }
        return null;
    }

    public bool IsPropUnlock(PropsType type, int level)
    {
        PropItem item = GetPropPayItem((int)type, PropItem.TYPE_GAME_PROP);
        // Unlocked once level reaches unlockLv, e.g. unlockLv 5 is open at level 5; a prop without
        // a row stays locked.
        return item != null && level >= item.unlockLv;
    }

    public bool IsPropUnlock(StartPropType type, int level)
    {
        PropItem item = GetPropPayItem((int)type, PropItem.TYPE_START_PROP);
        return item != null && level >= item.unlockLv;
    }

    public int GetPropInitNum(PropsType type)
    {
        PropItem item = GetPropPayItem((int)type, PropItem.TYPE_GAME_PROP);
        return item == null ? 0 : item.initNum;
    }

    public int GetPropInitNum(StartPropType type)
    {
        PropItem item = GetPropPayItem((int)type, PropItem.TYPE_START_PROP);
        return item == null ? 0 : item.initNum;
    }

    public int GetPropUnlockLevel(StartPropType type)
    {
        PropItem item = GetPropPayItem((int)type, PropItem.TYPE_START_PROP);
        // A missing row returns 0 here, while IsPropUnlock treats a missing row as locked.
        return item == null ? 0 : item.unlockLv;
    }
}
