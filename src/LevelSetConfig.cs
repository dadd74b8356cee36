using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The level settings table (LevelSetConf): one row whose columns (LevelSetConfEnum) set the
/// highest playable level, the level rewards and the hint delay.
/// </summary>
public class LevelSetConfig
{
    private static LevelSetConfig _instance;
    public static LevelSetConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelSetConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Levels above this one are not loaded from the level table and can not be started.
    /// </summary>
    public int MaxOpenedLevel;
    /// <summary>
    /// Coins for a won level.
    /// </summary>
    public int PassLevelReward;
    /// <summary>
    /// Coins for each bomb set off in the bonus time after a won level.
    /// </summary>
    public int BombReward;
    /// <summary>
    /// Idle seconds before the swap hint shows.
    /// </summary>
    public float hintInterval = GameConfig.HINT_INTERVAL;

    private LevelSetConfig()
    {
    }

    public void Init()
    {
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(LevelSetConfEnumsFileEnum.LevelSetConf.ToString());
        if (rows == null)
        {
            MTDebug.LogError("LevelSetConfig::Init: Config is null.");
            return;
        }
        Dictionary<string, MTJSONObject>.Enumerator enumerator = rows.GetEnumerator();
        enumerator.MoveNext();
        MTJSONObject row = enumerator.Current.Value;
        MaxOpenedLevel = row.GetInt(LevelSetConfEnum.maxOpenedLevel.ToString(), 0);
        PassLevelReward = row.GetInt(LevelSetConfEnum.PassLevelReward.ToString(), 0);
        BombReward = row.GetInt(LevelSetConfEnum.BombReward.ToString(), 0);
        hintInterval = row.GetFloat(LevelSetConfEnum.hintInterval.ToString(), GameConfig.HINT_INTERVAL);
    }
}
