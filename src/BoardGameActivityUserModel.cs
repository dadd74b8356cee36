using QuabeRex.Utils;

/// <summary>
/// Saved progress of the board game event: rolls of the dice in hand, the step on the board, the
/// board's policy and round (Version), and the daily counters for rolls from login and won levels.
/// </summary>
public class BoardGameActivityUserModel : ActivityUserModel
{
    public int Version;
    public string Policy = string.Empty;
    private BoardStep _step = BoardStep.Ready;
    public int Position;            // cell the piece stands on, 0 at the start
    public int RollCount;
    public int DailyPassLevelCount;
    public long LastDailyLoginAwardTime;
    public bool PassLevelMaxNotice;

    /// <summary>
    /// The board is done at its end, and for good once the event's time is up.
    /// </summary>
    public BoardStep Step
    {
        get { return startTime > 0L && timeLeft <= 0d ? BoardStep.Done : _step; }
        set { _step = value; }
    }

    /// <summary>
    /// Rolls left in hand are of no use once the board is done.
    /// </summary>
    public bool HasRoll
    {
        get { return RollCount > 0 && Step != BoardStep.Done; }
    }

    public void AddRoll(BoardGameActivityRollSource source)
    {
        RollCount++;
    }

    public override void Reset()
    {
        base.Reset();
        Version = 0;
        Policy = string.Empty;
        Step = BoardStep.Ready;
        Position = 0;
        RollCount = 0;
        DailyPassLevelCount = 0;
        LastDailyLoginAwardTime = 0;
        PassLevelMaxNotice = false;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("version", Version);
            json.Add("policy", Policy);
            json.Add("step", (int)Step);
            json.Add("position", Position);
            json.Add("rollCount", RollCount);
            json.Add("dailyPassLevelCount", DailyPassLevelCount);
            json.Add("lastDailyLoginAwardTime", LastDailyLoginAwardTime);
            json.Add("passLevelMaxNotice", PassLevelMaxNotice);
        }
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            Version = data.GetInt("version", 0);
            Policy = data.GetString("policy", string.Empty);
            Step = (BoardStep)data.GetInt("step", (int)BoardStep.Ready);
            Position = data.GetInt("position", 0);
            RollCount = data.GetInt("rollCount", 0);
            DailyPassLevelCount = data.GetInt("dailyPassLevelCount", 0);
            LastDailyLoginAwardTime = data.GetLong("lastDailyLoginAwardTime", 0);
            PassLevelMaxNotice = data.GetBool("passLevelMaxNotice", false);
        }
    }
}
