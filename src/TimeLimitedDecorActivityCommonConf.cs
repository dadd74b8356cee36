/*
 * Reads the time-limited decor event's common table into a lazily created shared instance. Init
 * looks up the table by its enum name in GameConfig and copies the inspiration drop chance and the
 * initial inspiration element count from its row.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// 时装饰活动通用配置表: one row with the inspiration drop settings (KeyTLDActivityCommonConfEnum).
/// </summary>
public class TimeLimitedDecorActivityCommonConf
{
    private static TimeLimitedDecorActivityCommonConf _instance;
    public static TimeLimitedDecorActivityCommonConf Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TimeLimitedDecorActivityCommonConf();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 一个灵感道具掉落几率
    /// </summary>
    public float inspirationDropProbability;
    public int initialInspirationElemCount;

    public void Init()
    {
        string configName = TimeLimitedDecorActivityConfigEnumsFileEnum.TLDActivityCommonConf.ToString();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(configName);
        if (rows == null)
        {
            // When the table is missing, an error naming it is logged and both values keep what
            // they held, which is 0 before the first load.
            MTDebug.LogError(string.Format("#限时装饰# {0}表格为空", configName));
            return;
        }
        // Only the first row the dictionary enumerates is read, and MoveNext must run before
        // Current holds it.
        Dictionary<string, MTJSONObject>.Enumerator enumerator = rows.GetEnumerator();
        enumerator.MoveNext();
        MTJSONObject row = enumerator.Current.Value;
        inspirationDropProbability = row.GetFloat(KeyTLDActivityCommonConfEnum.inspirationDropProbability.ToString(), 0f);
        initialInspirationElemCount = row.GetInt(KeyTLDActivityCommonConfEnum.initialInspirationElemCount.ToString(), 0);
    }
}
