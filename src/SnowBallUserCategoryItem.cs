using System;
using System.Collections.Generic;

/// <summary>
/// One row of the snowball player category table: the daily passes from which a player falls in the
/// category, and the NPC groups matched against it.
/// </summary>
[Serializable]
public struct SnowBallUserCategoryItem
{
    public string playerCategory;
    public float daylyPassCount;
    public List<string> npcGroups;

    public SnowBallUserCategoryItem(string playerCategoryValue, float daylyPassCountValue, List<string> npcGroupsValue)
    {
        playerCategory = playerCategoryValue;
        daylyPassCount = daylyPassCountValue;
        npcGroups = npcGroupsValue;
    }
}
