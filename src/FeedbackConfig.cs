/*
 * Keeps the feedback rows in one lazily created instance, keyed by id. The rows stay empty until
 * Init runs. If the table is missing, Init logs an error and leaves an empty map.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The map feedback table (FeedbackConfig): the rows of the reactions of map objects, by id.
/// </summary>
public class FeedbackConfig
{
    private static FeedbackConfig _instance;
    public static FeedbackConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FeedbackConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, MTJSONObject> _rows = new Dictionary<string, MTJSONObject>();

    private FeedbackConfig()
    {
    }

    public void Init()
    {
        // Each call replaces the whole map, so calling Init again drops the earlier rows.
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic("FeedbackConfig");
        if (rows == null)
        {
            MTDebug.LogError("FeedbackConfig::Init: Config is null.");
            _rows = new Dictionary<string, MTJSONObject>();
            return;
        }
        _rows = rows;
    }
}
