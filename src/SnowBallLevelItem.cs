using System;

/// <summary>
/// One row of the snowball level table: the snowballs and score of a snowball level and the score
/// that completes it.
/// </summary>
[Serializable]
public struct SnowBallLevelItem
{
    public int snowLevel;
    public int snowCount;
    public int snowScore;
    public int totalScore;

    public SnowBallLevelItem(int snowLevelValue, int snowCountValue, int snowScoreValue, int totalScoreValue)
    {
        snowLevel = snowLevelValue;
        snowCount = snowCountValue;
        snowScore = snowScoreValue;
        totalScore = totalScoreValue;
    }
}
