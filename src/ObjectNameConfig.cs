using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The object name table (ObjectNameConfig): each row key is a text key "objName.&lt;variant&gt;.&lt;objectId&gt;"
/// and its "active" column the tasks that must be active for the object to go by that name.
/// </summary>
public class ObjectNameConfig
{
    public const string NAME_KEY_PREFIX = "objName.";
    public const string DEFAULT_VARIANT = "default";

    private static ObjectNameConfig _instance;
    public static ObjectNameConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ObjectNameConfig();
            }
            return _instance;
        }
    }

    // Object id -> (name key, tasks) in table order.
    private Dictionary<string, List<KeyValuePair<string, List<string>>>> _names = new Dictionary<string, List<KeyValuePair<string, List<string>>>>();

    private ObjectNameConfig()
    {
    }

    public void Init()
    {
        _names = new Dictionary<string, List<KeyValuePair<string, List<string>>>>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(MapObjectNameConfEnumsFileEnum.ObjectNameConfig.ToString());
        if (rows == null)
        {
            MTDebug.LogError("ObjectNameConfig::Init: Config is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            int objectStart = row.Key.IndexOf('.', NAME_KEY_PREFIX.Length);
            if (!row.Key.StartsWith(NAME_KEY_PREFIX) || objectStart < 0)
            {
                MTDebug.LogError("ObjectNameConfig::Init: bad name key " + row.Key);
                continue;
            }
            string objectId = row.Key.Substring(objectStart + 1);
            List<KeyValuePair<string, List<string>>> names;
            if (!_names.TryGetValue(objectId, out names))
            {
                names = new List<KeyValuePair<string, List<string>>>();
                _names.Add(objectId, names);
            }
            names.Add(new KeyValuePair<string, List<string>>(row.Key, ConfigTableReader.GetStringList(row.Value, KeyObjectNameConfigEnum.active.ToString())));
        }
    }

    /// <summary>
    /// The text key of the object's name for this user: the last row of the object whose tasks are
    /// all active, else "objName.default.&lt;objectId&gt;".
    /// </summary>
    public string GetNameKey(string objectId, UserModel user)
    {
        string result = NAME_KEY_PREFIX + DEFAULT_VARIANT + "." + objectId;
        List<KeyValuePair<string, List<string>>> names;
        if (objectId == null || user == null || !_names.TryGetValue(objectId, out names))
        {
            return result;
        }
        for (int i = 0; i < names.Count; i++)
        {
            if (user.IsAllActive(names[i].Value, new List<string>()))
            {
                result = names[i].Key;
            }
        }
        return result;
    }
}
