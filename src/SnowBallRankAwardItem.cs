using System;
using System.Collections.Generic;

/// <summary>
/// One row of the snowball rank award table: the rewards of a final rank.
/// </summary>
[Serializable]
public struct SnowBallRankAwardItem
{
    public int rank;
    public List<SystemAwardItem> awards;

    public SnowBallRankAwardItem(int rankValue, List<SystemAwardItem> awardsValue)
    {
        rank = rankValue;
        awards = awardsValue;
    }
}
