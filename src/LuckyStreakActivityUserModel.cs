using QuabeRex.Utils;

/// <summary>
/// Saved progress of the lucky streak event: the current run of won levels, the run before the
/// last loss and how many runs were started.
/// </summary>
public class LuckyStreakActivityUserModel : ActivityUserModel
{
    public int streakCount;
    public int lastStreakCount;
    public int roundCount;

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("streakCount", streakCount);
            json.Add("lastStreakCount", lastStreakCount);
            json.Add("roundCount", roundCount);
        }
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            streakCount = data.GetInt("streakCount", 0);
            lastStreakCount = data.GetInt("lastStreakCount", 0);
            roundCount = data.GetInt("roundCount", 0);
        }
    }

    public override void Reset()
    {
        base.Reset();
        streakCount = 0;
        lastStreakCount = 0;
        roundCount = 0;
    }
}
