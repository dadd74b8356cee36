/*
 * Loads the decor event's feedback table into a map from room progress to feedback text, held in a
 * lazily created shared instance. Init must run before the map holds anything.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// 时装饰活动反馈配置表: the feedback text key shown at each room progress
/// (KeyTLDActivityFeedBackEnum).
/// </summary>
public class TimeLimitedDecorActivityFeedbackConf
{
    private static TimeLimitedDecorActivityFeedbackConf _instance;
    public static TimeLimitedDecorActivityFeedbackConf Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TimeLimitedDecorActivityFeedbackConf();
            }
            return _instance;
        }
    }

    private Dictionary<int, string> _feedbacks = new Dictionary<int, string>();

    public void Init()
    {
        // Each Init starts a fresh map, so a reload drops entries from earlier loads.
        _feedbacks = new Dictionary<int, string>();
        string configName = TimeLimitedDecorActivityConfigEnumsFileEnum.TLDActivityFeedBack.ToString();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(configName);
        if (rows == null)
        {
            MTDebug.LogError(string.Format("#限时装饰# {0}表格为空", configName));
            return;
        }
        foreach (MTJSONObject row in rows.Values)
        {
            // Rows with the same roomProgress overwrite each other and the last one read wins; a
            // row without roomProgress lands under 0.
            _feedbacks[row.GetInt(KeyTLDActivityFeedBackEnum.roomProgress.ToString(), 0)] = row.GetString(KeyTLDActivityFeedBackEnum.FeedBackContent.ToString(), string.Empty);
        }
    }
}
