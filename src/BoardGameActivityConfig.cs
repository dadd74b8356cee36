using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The board game activity tables: the static settings (BoardGameActivityStaticConf: the daily
/// level limit, the board policies and the default one), the cutscenes (BoardGameActivityCutscene,
/// one row per cutscene prefab) and the grids the board's cells hold (BoardGameActivityRandomGrid).
/// </summary>
public class BoardGameActivityConfig
{
    private static BoardGameActivityConfig _instance;
    public static BoardGameActivityConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BoardGameActivityConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Passed levels a day that still give a roll.
    /// </summary>
    public int DailyLevelRollMax { get; private set; }

    private string _defaultPolicy = string.Empty;
    private List<string> _policies = new List<string>();
    private List<BoardGameActivityCutsceneConfig> _cutscenes = new List<BoardGameActivityCutsceneConfig>();
    private Dictionary<string, BoardGameActivityRandomGridConfig> _grids = new Dictionary<string, BoardGameActivityRandomGridConfig>();

    private BoardGameActivityConfig()
    {
    }

    public void Init()
    {
        _policies = new List<string>();
        _cutscenes = new List<BoardGameActivityCutsceneConfig>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic("BoardGameActivityStaticConf");
        if (rows == null)
        {
            MTDebug.LogError("BoardGameActivityConfig::Init: BoardGameActivityStaticConf is null.");
        }
        else
        {
            foreach (MTJSONObject row in rows.Values)
            {
                DailyLevelRollMax = row.GetInt("DailyLevelRollMax", 0);
                _defaultPolicy = row.GetString("DefaultPolicy", string.Empty);
                _policies = ConfigTableReader.GetStringList(row, "Policies");
            }
        }
        rows = GameConfig.Instance.GetConfigDic("BoardGameActivityCutscene");
        if (rows == null)
        {
            MTDebug.LogError("BoardGameActivityConfig::Init: BoardGameActivityCutscene is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            _cutscenes.Add(new BoardGameActivityCutsceneConfig(row.Key, row.Value));
        }
        _grids = new Dictionary<string, BoardGameActivityRandomGridConfig>();
        rows = GameConfig.Instance.GetConfigDic("BoardGameActivityRandomGrid");
        if (rows != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in rows)
            {
                _grids.Add(row.Key, new BoardGameActivityRandomGridConfig(row.Value));
            }
        }
    }

    /// <summary>
    /// The grid of the id, or null.
    /// </summary>
    public BoardGameActivityRandomGridConfig GetGrid(string id)
    {
        BoardGameActivityRandomGridConfig grid;
        return id != null && _grids.TryGetValue(id, out grid) ? grid : null;
    }

    /// <summary>
    /// The policy the server named when the table holds it, else the default policy.
    /// </summary>
    public string InitPolicy(string policyVer)
    {
        if (!string.IsNullOrEmpty(policyVer) && _policies.Contains(policyVer))
        {
            return policyVer;
        }
        return _defaultPolicy;
    }

    /// <summary>
    /// The cutscene of a kind (0 opening, 1 closing, others the board's) on a map: of the rows
    /// whose task is empty or active for the user, the one with the highest order. Null when none
    /// fits.
    /// </summary>
    public string GetCutscene(int type, MapType mapType, UserModel user)
    {
        BoardGameActivityCutsceneConfig result = null;
        for (int i = 0; i < _cutscenes.Count; i++)
        {
            BoardGameActivityCutsceneConfig config = _cutscenes[i];
            if (config.Type != type || config.Map != mapType)
            {
                continue;
            }
            if (!string.IsNullOrEmpty(config.Task) && (user == null || !user.IsActive(config.Task)))
            {
                continue;
            }
            if (result == null || config.Order > result.Order)
            {
                result = config;
            }
        }
        return result == null ? null : result.Cutscene;
    }
}
