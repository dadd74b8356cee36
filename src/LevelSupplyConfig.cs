using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The level supply table (LevelSupply): from which level on a progress icon
/// (LevelProgressIconType) is shown in the level's top bar.
/// </summary>
public class LevelSupplyConfig
{
    private static LevelSupplyConfig _instance;
    public static LevelSupplyConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelSupplyConfig();
            }
            return _instance;
        }
    }

    // (first level, progress icon id) by first level.
    private List<KeyValuePair<int, int>> _progressIds = new List<KeyValuePair<int, int>>();

    private LevelSupplyConfig()
    {
    }

    public void Init()
    {
        _progressIds = new List<KeyValuePair<int, int>>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(LevelSupplyEnumsFileEnum.LevelSupply.ToString());
        if (rows == null)
        {
            MTDebug.LogError("LevelSupplyConfig::Init: Config is null.");
            return;
        }
        foreach (MTJSONObject row in rows.Values)
        {
            _progressIds.Add(new KeyValuePair<int, int>(row.GetInt("level", 0), row.GetInt("progressId", (int)LevelProgressIconType.Bear)));
        }
        _progressIds.Sort((a, b) => a.Key.CompareTo(b.Key));
    }

    /// <summary>
    /// The icon of the last row starting at or below the level; the first icon when none does.
    /// </summary>
    public int GetProgressID(int level)
    {
        int result = (int)LevelProgressIconType.Bear;
        for (int i = 0; i < _progressIds.Count; i++)
        {
            if (_progressIds[i].Key <= level)
            {
                result = _progressIds[i].Value;
            }
        }
        return result;
    }
}
