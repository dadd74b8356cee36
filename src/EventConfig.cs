/*
 * Loads the map event table from the game config into a list kept in table order and a dictionary
 * keyed by id, and answers lookups by id. It exposes one lazily created instance. Init must run
 * before lookups can find anything.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The map event table (EventConfig): events by the name of their cutscene, in table order.
/// </summary>
public class EventConfig
{
    private static EventConfig _instance;
    public static EventConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventConfig();
            }
            return _instance;
        }
    }

    public List<EventConfigItem> Items = new List<EventConfigItem>();
    private Dictionary<string, EventConfigItem> _itemsById = new Dictionary<string, EventConfigItem>();

    private EventConfig()
    {
    }

    public void Init()
    {
        // New collections make a repeated Init replace the earlier rows instead of adding to them;
        // if the config is missing, both stay empty.
        Items = new List<EventConfigItem>();
        _itemsById = new Dictionary<string, EventConfigItem>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(MapTaskConfEnumsFileEnum.EventConfig.ToString());
        if (rows == null)
        {
            MTDebug.LogError("EventConfig::Init: Config is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            EventConfigItem item = new EventConfigItem(row.Key, row.Value);
            Items.Add(item);
            _itemsById.Add(item.id, item);
        }
    }

    /// <summary>
    /// Null when the table has no such event.
    /// </summary>
    public EventConfigItem GetConfigItem(string id)
    {
        EventConfigItem item;
        // A null id returns null here, because TryGetValue would throw on a null key.
        if (id != null && _itemsById.TryGetValue(id, out item))
        {
            return item;
        }
        return null;
    }
}
