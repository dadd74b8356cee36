/*
 * Loads, per house, the name of the cutscene for a completed house and of one cutscene per map
 * type for an incomplete house, then answers lookups. The config must hold a single top-level
 * object whose entries carry HouseId, Complete and an Incomplete table keyed by MapType names.
 * Init must run before GetCutsceneName, because the item array stays null until Init finds a
 * non-empty table.
 */
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TimeLimitedDecorActivityCutsceneConfItem
{
    public string houseId;
    public string complete;
    /// <summary>
    /// Keyed by the integer value of the MapType parsed from the config key.
    /// </summary>
    public Dictionary<int, string> incompleteCutScenes = new Dictionary<int, string>();
}

/// <summary>
/// 时装饰活动卡通配置表
/// </summary>
public class TimeLimitedDecorActivityCutsceneConf
{
    private static TimeLimitedDecorActivityCutsceneConf _instance;
    public static TimeLimitedDecorActivityCutsceneConf Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TimeLimitedDecorActivityCutsceneConf();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Filled by Init in config enumeration order; null until then.
    /// </summary>
    [SerializeField]
    TimeLimitedDecorActivityCutsceneConfItem[] _cutsceneConfItems;

    public void Init()
    {
        string configName = TimeLimitedDecorActivityConfigEnumsFileEnum.TLDActivityCutsceneConf.ToString();
        Dictionary<string, MTJSONObject> mainDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(configName).dict;
        if (mainDict != null)
        {
            // When the count is wrong, an error is logged but loading goes on using only the first
            // entry the enumerator yields.
            if (mainDict.Count != 1)
            {
                MTDebug.LogError(string.Format("#限时装饰# Init: Config {0} should has only one object", configName));
            }
            var enumerator = mainDict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> subDict = enumerator.Current.Value.dict;
            if (subDict.Count > 0)
            {
                // The array is sized to the entry count and filled in the order the dictionary
                // enumerates.
                _cutsceneConfItems = new TimeLimitedDecorActivityCutsceneConfItem[subDict.Count];
                int index = 0;
                enumerator = subDict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> itemDict = enumerator.Current.Value.dict;
                    TimeLimitedDecorActivityCutsceneConfItem cutsceneConfItem = new TimeLimitedDecorActivityCutsceneConfItem();
                    cutsceneConfItem.houseId = itemDict["HouseId"].s;
                    cutsceneConfItem.complete = itemDict["Complete"].s;
                    var enumeratorCutscene = itemDict["Incomplete"].dict.GetEnumerator();
                    while (enumeratorCutscene.MoveNext())
                    {
                        var cutsceneKey = enumeratorCutscene.Current.Key;
                        var cutsceneValue = enumeratorCutscene.Current.Value.s;
                        // Enum.Parse is case-sensitive and throws if a key is not a MapType name,
                        // which stops loading.
                        var mapType = (MapType)System.Enum.Parse(typeof(MapType), cutsceneKey);
                        cutsceneConfItem.incompleteCutScenes[(int)mapType] = cutsceneValue;
                    }
                    _cutsceneConfItems[index] = cutsceneConfItem;
                    index++;
                }
            }
            else
            {
                MTDebug.LogError(string.Format("#限时装饰# {0}表格为空", configName));
            }
        }
        else
        {
            MTDebug.LogError(string.Format("#限时装饰# {0}表格为空", configName));
        }
    }

    /// <summary>
    /// Houses match on id, ignoring case. With complete set, the first matching house returns its
    /// Complete name. Otherwise the map type's entry is returned, and a matching house without that
    /// map type lets the search go on through later items. Null is returned when nothing matches.
    /// </summary>
    public string GetCutsceneName(string houseId, MapType mapType, bool complete)
    {
        for (int i = 0; i < _cutsceneConfItems.Length; i++)
        {
            var item = _cutsceneConfItems[i];
            if (item.houseId.Equals(houseId, System.StringComparison.OrdinalIgnoreCase))
            {
                if (complete)
                {
                    return item.complete;
                }
                else
                {
                    if (item.incompleteCutScenes.ContainsKey((int)mapType))
                    {
                        return item.incompleteCutScenes[(int)mapType];
                    }
                }
            }
        }
        return null;
    }
}
