/*
 * Keeps the close-up dialogue rows in one lazily made shared instance. Init reads the Closeup
 * table through GameConfig and builds a CloseupItem for each row key, and GetItem and GetItemKeys
 * read whatever the last Init built. Before Init both find nothing.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The close-up dialogue table (Closeup): dialogue lines by id.
/// </summary>
public class CloseupConfig
{
    private static CloseupConfig _instance;
    public static CloseupConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CloseupConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, CloseupItem> _items = new Dictionary<string, CloseupItem>();

    private CloseupConfig()
    {
    }

    public void Init()
    {
        // Init builds a new dictionary each time, so calling it again replaces every row instead
        // of adding to the old ones.
        _items = new Dictionary<string, CloseupItem>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(MapCloseupConfEnumsFileEnum.Closeup.ToString());
        if (rows == null)
        {
            MTDebug.LogError("CloseupConfig::Init: Config is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            _items.Add(row.Key, new CloseupItem(row.Key, row.Value));
        }
    }

    /// <summary>
    /// Null when the table has no such line.
    /// </summary>
    public CloseupItem GetItem(string id)
    {
        CloseupItem item;
        // The null check is needed because Dictionary.TryGetValue throws on a null key.
        if (id != null && _items.TryGetValue(id, out item))
        {
            return item;
        }
        return null;
    }

    public IEnumerable<string> GetItemKeys()
    {
        return _items.Keys;
    }
}
