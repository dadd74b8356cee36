/*
 * Keeps the map point table as rows keyed by id in one lazily created instance, which Init fills
 * from GameConfig's table of that name.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The map point table (MapPointConfig): the rows of the named spots of the maps by id.
/// </summary>
public class MapPointConfig
{
    private static MapPointConfig _instance;
    public static MapPointConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MapPointConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, MTJSONObject> _rows = new Dictionary<string, MTJSONObject>();

    private MapPointConfig()
    {
    }

    public void Init()
    {
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(MapPointConfEnumsFileEnum.MapPointConfig.ToString());
        // A missing table is logged and replaced by an empty dictionary, so the rows are not null
        // after Init; a failed later Init also drops rows loaded before.
        if (rows == null)
        {
            MTDebug.LogError("MapPointConfig::Init: Config is null.");
            _rows = new Dictionary<string, MTJSONObject>();
            return;
        }
        _rows = rows;
    }
}
