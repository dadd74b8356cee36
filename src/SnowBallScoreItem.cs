using System;
using System.Collections.Generic;

/// <summary>
/// One row of the snowball score table: the score a grade needs, its rewards, and the skins and
/// icon shown before and after it is complete.
/// </summary>
[Serializable]
public struct SnowBallScoreItem
{
    public int grade;
    public int needScore;
    public int awardType;
    public List<SystemAwardItem> completeAwards;
    public List<SystemAwardItem> awards;
    public List<string> completeSkins;
    public string completeIcon;
    public List<string> skins;
    public string icon;

    public SnowBallScoreItem(int gradeValue, int needScoreValue, int awardTypeValue, List<SystemAwardItem> completeAwardsValue, List<SystemAwardItem> awardsValue,
        List<string> completeSkinsValue, string completeIconValue, List<string> skinsValue, string iconValue)
    {
        grade = gradeValue;
        needScore = needScoreValue;
        awardType = awardTypeValue;
        completeAwards = completeAwardsValue;
        awards = awardsValue;
        completeSkins = completeSkinsValue;
        completeIcon = completeIconValue;
        skins = skinsValue;
        icon = iconValue;
    }
}
