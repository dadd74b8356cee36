/*
 * Holds the map object table as one shared instance, made on first use of Current. Init reads
 * every row of the ObjectConfig table into a MapObjectItem under its row key, and GetItem looks
 * rows up by id. Until Init runs, or when the read gives no rows, the table is empty and every
 * lookup returns null.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The map object table (ObjectConfig): the objects of the maps by id.
/// </summary>
public class MapObjectConfig
{
    private static MapObjectConfig _instance;
    public static MapObjectConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MapObjectConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, MapObjectItem> _items = new Dictionary<string, MapObjectItem>();

    private MapObjectConfig()
    {
    }

    public void Init(bool fromEditorConfig)
    {
        // A fresh dictionary on each call, so calling Init again drops the rows of the earlier
        // read instead of adding to them.
        _items = new Dictionary<string, MapObjectItem>();
        Dictionary<string, MTJSONObject> rows = ConfigTableReader.GetRows(MapObjectConfEnumsFileEnum.ObjectConfig.ToString(), fromEditorConfig);
        if (rows == null)
        {
            MTDebug.LogError("MapObjectConfig::Init: Config is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            // Row keys come from a dictionary and so are unique, which keeps Add from throwing.
            _items.Add(row.Key, new MapObjectItem(row.Key, row.Value));
        }
    }

    /// <summary>
    /// Null when the table has no such object.
    /// </summary>
    public MapObjectItem GetItem(string id)
    {
        MapObjectItem item;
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
