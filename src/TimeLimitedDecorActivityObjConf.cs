/*
 * Parses decoration object rows from config: id, furniture ids, owning house, cost, prerequisite
 * object ids, priority, a smoke-animation flag and an optional editor icon. The singleton's Init
 * clears and rebuilds the row list from the single top-level table, and GetObjConfById returns a
 * row by id.
 */
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TimeLimitedDecorActivityObjConfItem
{
    public string objectId;
    public string[] furnitureIds;
    public string houseId;
    public int cost;
    public string[] preObjIds;
    public int priority;
    public bool needPlaySmokeAnim;
    public string editorIcon;

    /// <summary>
    /// Every key except EditorIcon is read without a presence check. NeedPlaySmokeAnim counts as
    /// true only when the value is exactly 1, so 0 or 2 both give false.
    /// </summary>
    public TimeLimitedDecorActivityObjConfItem(MTJSONObject jsonObj) {
        objectId = jsonObj["ObjectId"].s;
        houseId = jsonObj["HouseId"].s;
        cost = jsonObj["Cost"].i;
        priority = jsonObj["Priority"].i;
        needPlaySmokeAnim = (jsonObj["NeedPlaySmokeAnim"].i == 1);
        // EditorIcon is the only optional field; it stays null when the key is absent.
        if (jsonObj["EditorIcon"] != null) 
        {
            editorIcon = jsonObj["EditorIcon"].s;
        }
        // Each JSON list is copied into an array in the same order; an empty list gives an empty
        // array.
        var preObjIdsList = jsonObj["PreObjIds"].list;
        preObjIds = new string[preObjIdsList.Count];
        for (int j = 0; j < preObjIdsList.Count; j++)
        {
            preObjIds[j] = preObjIdsList[j].s;
        }
        var furnitureIdsList = jsonObj["FurnitureIds"].list;
        furnitureIds = new string[furnitureIdsList.Count];
        for (int j = 0; j < furnitureIdsList.Count; j++)
        {
            furnitureIds[j] = furnitureIdsList[j].s;
        }
    }
}

/// <summary>
/// 时装饰活动替代物件表
/// </summary>
public class TimeLimitedDecorActivityObjConf
{
    private static TimeLimitedDecorActivityObjConf _instance;
    public static TimeLimitedDecorActivityObjConf Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TimeLimitedDecorActivityObjConf();
            }
            return _instance;
        }
    }

    public List<TimeLimitedDecorActivityObjConfItem> objConfItems = new List<TimeLimitedDecorActivityObjConfItem>();

    public void Init()
    {
        // The list is cleared first so a repeated Init replaces the rows rather than appending to
        // them.
        objConfItems.Clear();
        string configName = TimeLimitedDecorActivityConfigEnumsFileEnum.TLDActivityObjConf.ToString();
        Dictionary<string, MTJSONObject> mainDict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(configName).dict;
        if (mainDict != null)
        {
            if (mainDict.Count != 1)
            {
                MTDebug.LogError(string.Format("#限时装饰# Init: Config {0} should has only one object", configName));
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
                    TimeLimitedDecorActivityObjConfItem objConfItem = new TimeLimitedDecorActivityObjConfItem(jsonObj);
                    objConfItems.Add(objConfItem);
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
    public TimeLimitedDecorActivityObjConfItem GetObjConfById(string objId)
    {
        for (int i = 0; i < objConfItems.Count; i++)
        {
            if (objConfItems[i].objectId.Equals(objId, System.StringComparison.OrdinalIgnoreCase))
            {
                return objConfItems[i];
            }
        }
        MTDebug.LogError(string.Format("#限时装饰# 找不到ObjectId={0}的家具配置", objId));
        return null;
    }
}
