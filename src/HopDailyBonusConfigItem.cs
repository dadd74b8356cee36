using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One day of the daily bonus table (DailyBonus): its rewards and the cutscene that follows the
/// claim.
/// </summary>
public class HopDailyBonusConfigItem
{
    public int day;
    public List<SystemAwardItem> awailableItems = new List<SystemAwardItem>();
    public string CutsceneId;

    public HopDailyBonusConfigItem(MTJSONObject row)
    {
        day = row.GetInt("day", 0);
        MTJSONObject awards = row.Get("awards");
        if (awards != null && awards.isList)
        {
            for (int i = 0; i < awards.list.Count; i++)
            {
                awailableItems.Add(new SystemAwardItem(awards.list[i]));
            }
        }
        CutsceneId = row.GetString("CutsceneId", string.Empty);
    }

    /// <summary>
    /// The rewards for tracking, "type-subType-num" joined by ",", e.g. "1-0-50,2-0-1".
    /// </summary>
    public string GetRewardString()
    {
        string[] parts = new string[awailableItems.Count];
        for (int i = 0; i < awailableItems.Count; i++)
        {
            SystemAwardItem item = awailableItems[i];
            parts[i] = string.Format("{0}-{1}-{2}", (int)item.type, item.subType, item.num);
        }
        return string.Join(",", parts);
    }
}
