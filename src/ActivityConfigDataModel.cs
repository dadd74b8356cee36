/*
 * Keeps a JSON list of activity config objects, looks entries up by their "activityID" or "type"
 * fields, and saves it to or loads it from "activity_conf.db" under the persistent data path.
 * Serialize merges each live controller's config into the list, replacing entries with the same
 * id, and then writes the file. Deserialize reads the file back and falls back to an empty list.
 * Data must be set first, by Deserialize or Reset, because GetActivityConfById reads Data without
 * a null check.
 */
using QuabeRex.Utils;
using System.Text;
using UnityEngine;

/// <summary>
/// 活动配置原始数据模型
/// </summary>
public class ActivityConfigDataModel
{
    public MTJSONObject Data { get; set; }

    /// <summary>
    /// Linear scan that returns the first entry whose id matches, or null. Entries without
    /// "activityID" read as -1, so they cannot match a positive id.
    /// </summary>
    public MTJSONObject GetActivityConfById(int activityId)
    {
        var list = Data.list;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GetInt("activityID", -1) == activityId)
            {
                return list[i];
            }
        }

        return null;
    }

    public System.Collections.Generic.Dictionary<int, MTJSONObject> GetAllActivityConfOfType(ActivityType type)
    {
        if (Data != null)
        {
            var typeString = type.ToString();
            var configDatas = new System.Collections.Generic.Dictionary<int, MTJSONObject>();
            var sourceList = Data.list;
            for (int i = 0; i < sourceList.Count; i++)
            {
                MTJSONObject inst = sourceList[i];
                // Ordinal match of the enum name against the "type" field, so
                // ActivityType.TimeLimitedDecor matches only the exact text "TimeLimitedDecor".
                if (typeString.Equals(inst.GetString("type"), System.StringComparison.Ordinal))
                {
                    int activityId = inst.GetInt("activityID", -1);
                    // Ids of zero or below, including a missing id read as -1, are skipped. A
                    // later entry with the same id overwrites an earlier one.
                    if (activityId > 0)
                    {
                        configDatas[activityId] = inst;
                    }
                }
            }

            return configDatas;
        }
        
        // Returns null when Data was never loaded, but an empty dictionary when Data exists and
        // nothing matched.
        return null;
    }

    //配置重载
    public void Serialize()
    {
        if (Data == null)
        {
            Data = MTJSONObject.CreateList();
        }

        var controllers = ActivityManager.Instance.Controllers;
        foreach (var v in controllers)
        {
            ActivityController ctrl = v.Value;
            if (ctrl != null)
            {
                MTJSONObject mtConfig = ctrl.GetConfig().SerializeToJson();
                var dataList = Data.list;
                // Walks backwards so that RemoveAt does not shift unvisited elements. It removes
                // every entry sharing the controller's id, and missing ids on both sides compare
                // as 0.
                for (int i = dataList.Count - 1; i >= 0; i--)
                {
                    if (dataList[i].GetInt("activityID", 0) == mtConfig.GetInt("activityID", 0))
                    {
                        dataList.RemoveAt(i);
                    }
                }

                Data.Add(mtConfig);
            }
        }

        string dataPath = Application.persistentDataPath + "/activity_conf.db";
        FileUtil.SafeWriteAllText(dataPath, Data.ToString());
    }

    public void Deserialize()
    {
        byte[] data = FileUtil.SafeReadAllBytes(Application.persistentDataPath + "/activity_conf.db");

        // A missing or empty file leaves Data unchanged. A null parse result is replaced by an
        // empty list below.
        if (data != null && data.Length > 0)
        {
            string jsonString = Encoding.Default.GetString(data);
            Data = StringUtil.DeserializeFromStringToMTJson(jsonString);
        }

        if (Data == null)
        {
            Data = MTJSONObject.CreateList();
        }
    }

    /// <summary>
    /// Clears only the in-memory list. The file keeps its contents until the next Serialize.
    /// </summary>
    public void Reset()
    {
        Data = MTJSONObject.CreateList();
    }
}
