using System;
using System.Collections.Generic;

/// <summary>
/// One row of the lucky streak reward table: the rewards for reaching a streak count.
/// </summary>
[Serializable]
public struct LuckyStreakRewardItem
{
    public int streakCount;
    public List<SystemAwardItem> rewards;

    public LuckyStreakRewardItem(int streakCountValue, List<SystemAwardItem> rewardsValue)
    {
        streakCount = streakCountValue;
        rewards = rewardsValue;
    }
}
