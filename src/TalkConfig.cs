/*
 * Builds a lookup from talk id to TalkItem out of the TalkConfig rows. It reads delay, image,
 * object id, and the action and point lists. Init must run before GetItem returns anything, and
 * each call replaces the earlier lookup. A missing table logs an error and leaves the lookup
 * empty.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The map talk table (TalkConfig): speech bubbles by id; the columns are KeyTalkConfigEnum.
/// </summary>
public class TalkConfig
{
    private static TalkConfig _instance;
    public static TalkConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TalkConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, TalkItem> _items = new Dictionary<string, TalkItem>();

    private TalkConfig()
    {
    }

    public void Init()
    {
        _items = new Dictionary<string, TalkItem>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(MapPointConfEnumsFileEnum.TalkConfig.ToString());
        if (rows == null)
        {
            MTDebug.LogError("TalkConfig::Init: Config is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            TalkItem item = new TalkItem(row.Key);
            // A row without a delay gets 0; text columns default to an empty string.
            item.delay = row.Value.GetFloat(KeyTalkConfigEnum.delay.ToString(), 0f);
            item.image = row.Value.GetString(KeyTalkConfigEnum.image.ToString(), string.Empty);
            item.objectId = row.Value.GetString(KeyTalkConfigEnum.obj.ToString(), string.Empty);
            // UnionWith merges the listed values into the item's existing collections, so a value
            // repeated in a row's list is kept only once.
            item.actions.UnionWith(ConfigTableReader.GetStringList(row.Value, KeyTalkConfigEnum.actions.ToString()));
            item.points.UnionWith(ConfigTableReader.GetStringList(row.Value, KeyTalkConfigEnum.points.ToString()));
            // Dictionary.Add throws if two items end up with the same id.
            _items.Add(item.id, item);
        }
    }

    /// <summary>
    /// Null when the table has no such talk.
    /// </summary>
    public TalkItem GetItem(string id)
    {
        TalkItem item;
        // The null check is needed because Dictionary.TryGetValue throws on a null key.
        if (id != null && _items.TryGetValue(id, out item))
        {
            return item;
        }
        return null;
    }
}
