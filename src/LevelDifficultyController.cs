using UnityEngine;

/// <summary>
/// Picks the seed (board layout) of a level. A level has several seeds; the play count of the
/// level steps through them, and the cheat panel can force one with debugSeed.
/// </summary>
public class LevelDifficultyController
{
    /// <summary>
    /// Seed to use for every level; negative when not forced.
    /// </summary>
    public int debugSeed = -1;

    public int ChooseSeed(LevelConfig conf, int playCount)
    {
        int count = conf.seeds != null ? conf.seeds.Count : 0;
        if (count <= 0)
        {
            return 0;
        }
        if (debugSeed >= 0)
        {
            return Mathf.Min(debugSeed, count - 1);
        }
        return Mathf.Max(0, playCount) % count;
    }
}
