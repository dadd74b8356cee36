using System.Collections.Generic;

/// <summary>
/// The rewards claimed on one day (1 to 5) of the daily bonus cycle; a claim without rewards keeps
/// an empty list.
/// </summary>
public class DailyRewardDataItem
{
    public int _dayIndex;
    public List<SystemAwardItem> _reward;

    public DailyRewardDataItem(int dayIndex, List<SystemAwardItem> reward)
    {
        _dayIndex = dayIndex;
        _reward = reward ?? new List<SystemAwardItem>();
    }
}
