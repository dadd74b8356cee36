using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The area table (AreaConfig): the rooms of every map in table order, and the entrance area of
/// each map by MapType name.
/// </summary>
public class AreaConfig
{
    private static AreaConfig _instance;
    public static AreaConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AreaConfig();
            }
            return _instance;
        }
    }

    public List<AreaItem> items = new List<AreaItem>();
    public Dictionary<string, AreaItem> mapEntrance = new Dictionary<string, AreaItem>();
    private Dictionary<string, AreaItem> _itemsById = new Dictionary<string, AreaItem>();

    private AreaConfig()
    {
    }

    public void Init(bool fromEditorConfig)
    {
        items = new List<AreaItem>();
        mapEntrance = new Dictionary<string, AreaItem>();
        _itemsById = new Dictionary<string, AreaItem>();
        Dictionary<string, MTJSONObject> rows = ConfigTableReader.GetRows(MapAreaConfEnumsFileEnum.AreaConfig.ToString(), fromEditorConfig);
        if (rows == null)
        {
            MTDebug.LogError("AreaConfig::Init: Config is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            AreaItem item = new AreaItem(row.Key, row.Value);
            items.Add(item);
            _itemsById.Add(item.id, item);
            if (item.isMapEntrance)
            {
                mapEntrance[item.MapType] = item;
            }
        }
    }

    /// <summary>
    /// Null when the table has no such area.
    /// </summary>
    public AreaItem GetItem(string id)
    {
        AreaItem item;
        if (id != null && _itemsById.TryGetValue(id, out item))
        {
            return item;
        }
        return null;
    }

    /// <summary>
    /// The bundles of all areas of a map, each once.
    /// </summary>
    public static string[] GetAllNeedRoomAbs(MapType mapType)
    {
        List<string> result = new List<string>();
        string mapName = mapType.ToString();
        foreach (AreaItem item in Current.items)
        {
            if (item.MapType != mapName)
            {
                continue;
            }
            foreach (string name in item.GetNeedAbs())
            {
                if (!result.Contains(name))
                {
                    result.Add(name);
                }
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// The maps the player builds up for good: the house, the island and downtown.
    /// </summary>
    public static bool IsNormalMap(MapType mapType)
    {
        return mapType == MapType.House || mapType == MapType.Island || mapType == MapType.Downtown;
    }

    /// <summary>
    /// The houses of the time-limited decorating activity.
    /// </summary>
    public static bool IsTimeLimitedDecorMap(MapType mapType)
    {
        return mapType == MapType.house1 || mapType == MapType.house2;
    }

    /// <summary>
    /// Maps that only an activity opens, the time-limited decorating houses included.
    /// </summary>
    public static bool IsActivityMap(MapType mapType)
    {
        return mapType != MapType.InValid && !IsNormalMap(mapType);
    }
}
