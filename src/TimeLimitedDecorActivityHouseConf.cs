/*
 * Holds the house configuration rows, built from the config table by Init, and lets callers look a
 * house up by id or test for a house id or map type. Init clears the list before rebuilding it, so
 * calling it again does not duplicate rows. Each row is parsed by the item type's own constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// 时装饰活动房间配置表
/// </summary>
public class TimeLimitedDecorActivityHouseConf
{
    private static TimeLimitedDecorActivityHouseConf _instance;
    public static TimeLimitedDecorActivityHouseConf Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TimeLimitedDecorActivityHouseConf();
            }
            return _instance;
        }
    }

    public List<TimeLimitedDecorActivityHouseConfItem> houseConfItems = new List<TimeLimitedDecorActivityHouseConfItem>();

    public void Init()
    {
        houseConfItems.Clear();
        string configName = TimeLimitedDecorActivityConfigEnumsFileEnum.TLDActivityHouseConf.ToString();
        Dictionary<string, MTJSONObject> mainDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(configName).dict;
        if (mainDict != null)
        {
            // A count other than one is logged, but only the first top-level entry is read.
            if (mainDict.Count != 1)
            {
                MTDebug.LogError("#限时装饰# Init: Config should has only one object");
            }
            var enumerator0 = mainDict.GetEnumerator();
            enumerator0.MoveNext();
            Dictionary<string, MTJSONObject> subDict = enumerator0.Current.Value.dict;
            if (subDict.Count > 0)
            {
                var enumerator1 = subDict.GetEnumerator();
                while (enumerator1.MoveNext())
                {
                    MTJSONObject jsonObj = enumerator1.Current.Value;
                    TimeLimitedDecorActivityHouseConfItem houseConfItem = new TimeLimitedDecorActivityHouseConfItem(jsonObj);
                    houseConfItems.Add(houseConfItem);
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
    /// Matches the id ignoring case and returns the first match. On a miss it logs an error and
    /// returns null.
    /// </summary>
    public TimeLimitedDecorActivityHouseConfItem GetHouseConfById(string id)
    {
        for (int i = 0; i < houseConfItems.Count; i++)
        {
            if (houseConfItems[i].houseId.Equals(id, System.StringComparison.OrdinalIgnoreCase))
            {
                return houseConfItems[i];
            }
        }
        MTDebug.LogError(string.Format("#限时装饰# 找不到HouseId={0}的房间配置", id));
        return null;
    }

    /// <summary>
    /// Uses the same case-insensitive match but logs nothing, so it can test for a house before
    /// calling GetHouseConfById.
    /// </summary>
    public bool Contains(string houseId)
    {
        for (int i = 0; i < houseConfItems.Count; i++)
        {
            if(houseConfItems[i].houseId.Equals(houseId, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares each row's mapType field for equality.
    /// </summary>
    public bool Contains(MapType mapType)
    {
        for(int i = 0; i < houseConfItems.Count; i++)
        {
            if(houseConfItems[i].mapType == mapType)
            {
                return true;
            }
        }
        return false;
    }
}
