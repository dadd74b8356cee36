using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The daily bonus table (DailyBonus): the rewards of the days of one cycle, repeated after the
/// last day.
/// </summary>
public class HopDailyBonusConfig
{
    private static HopDailyBonusConfig _instance;
    public static HopDailyBonusConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new HopDailyBonusConfig();
            }
            return _instance;
        }
    }

    private List<HopDailyBonusConfigItem> _items = new List<HopDailyBonusConfigItem>();

    private HopDailyBonusConfig()
    {
    }

    public void Init()
    {
        _items = new List<HopDailyBonusConfigItem>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(DailyBonusEnumsFileEnum.DailyBonus.ToString());
        if (rows == null)
        {
            MTDebug.LogError("HopDailyBonusConfig::Init: Config is null.");
            return;
        }
        foreach (MTJSONObject row in rows.Values)
        {
            _items.Add(new HopDailyBonusConfigItem(row));
        }
        _items.Sort((a, b) => a.day.CompareTo(b.day));
    }

    /// <summary>
    /// The day of the cycle that a day counter (from 1) falls on; e.g. with 5 days, day 7 gives
    /// the 2nd. Null when the table is empty.
    /// </summary>
    public HopDailyBonusConfigItem GetAwardAtDay(int dayIndex)
    {
        if (_items.Count == 0)
        {
            return null;
        }
        int index = (System.Math.Max(dayIndex, 1) - 1) % _items.Count;
        return _items[index];
    }
}
