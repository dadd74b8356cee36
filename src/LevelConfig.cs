using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One level of the level table ("levels"): its id, moves, goals, star scores and the boosters
/// offered before it. Its seeds come from the "seeds_&lt;id&gt;" table and are set on first use.
/// </summary>
public class LevelConfig
{
    public int id;
    public int moves;
    public List<TargetConfig> targets = new List<TargetConfig>();
    public List<int> starScores = new List<int>();
    public List<StartPropType> startPropList = new List<StartPropType>();
    public List<SeedConfig> seeds;

    public LevelConfig(Dictionary<string, MTJSONObject> data)
    {
        MTJSONObject value;
        id = data.TryGetValue("id", out value) ? value.i : 0;
        moves = data.TryGetValue("moves", out value) ? value.i : 0;
        if (data.TryGetValue("targets", out value) && value.isList)
        {
            for (int i = 0; i < value.list.Count; i++)
            {
                targets.Add(new TargetConfig(value.list[i]));
            }
        }
        if (data.TryGetValue("starScores", out value) && value.isList)
        {
            for (int i = 0; i < value.list.Count; i++)
            {
                starScores.Add(value.list[i].i);
            }
        }
        if (data.TryGetValue("startProps", out value) && value.isList)
        {
            for (int i = 0; i < value.list.Count; i++)
            {
                startPropList.Add((StartPropType)value.list[i].i);
            }
        }
        // A level written by the editor carries its seeds with it.
        if (data.TryGetValue("seeds", out value) && value.isList)
        {
            SetSeeds(value.list);
        }
    }

    public void SetSeeds(List<MTJSONObject> seedsList)
    {
        seeds = new List<SeedConfig>(seedsList.Count);
        for (int i = 0; i < seedsList.Count; i++)
        {
            seeds.Add(new SeedConfig(seedsList[i]));
        }
    }
}
