/*
 * Loads the click feedback table, named among the map point tables, from GameConfig into rows
 * keyed by id, replacing any earlier rows on each Init.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The click feedback table (ClickFeedbackConfig): what a tapped map object answers, by id.
/// </summary>
public class ClickFeedbackConfig
{
    private static ClickFeedbackConfig _instance;
    public static ClickFeedbackConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ClickFeedbackConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, MTJSONObject> _rows = new Dictionary<string, MTJSONObject>();

    /// <summary>
    /// Private, so the instance Current creates lazily is the only one.
    /// </summary>
    private ClickFeedbackConfig()
    {
    }

    public void Init()
    {
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(MapPointConfEnumsFileEnum.ClickFeedbackConfig.ToString());
        // A missing table is logged and leaves _rows empty rather than null.
        if (rows == null)
        {
            MTDebug.LogError("ClickFeedbackConfig::Init: Config is null.");
            _rows = new Dictionary<string, MTJSONObject>();
            return;
        }
        _rows = rows;
    }
}
