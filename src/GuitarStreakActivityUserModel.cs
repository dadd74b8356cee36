/*
 * Stores the guitar streak player's streak counters and round records, and writes them to and
 * reads them from JSON on top of the base activity model's fields.
 */
using QuabeRex.Utils;



public class GuitarStreakActivityUserModel : ActivityUserModel
{
    public bool isFirstOpened;  //是否是进入活动后第一场(根据文档描述)

    public int streakCount;
    public int lastStreakCount;
    public int mainUiRecordCount; //Main主界面显示最高串次数
    public int roundCount;
    public int mainUiRecordRoundCount;

    public override MTJSONObject SerializeToJson (bool clear = false)
    {
        // The base is also told to clear once the activity is closed and its closing cutscene has
        // been triggered. In that case the six fields below are left out too, so a closed model
        // whose cutscene has run writes none of them.
        var jsonData = base.SerializeToJson (clear || (isClosed && isCloseCutsceneTriggered));

        if (!isClosed || !isCloseCutsceneTriggered)
        {
            jsonData.Add ("isFirstOpened", isFirstOpened);
            jsonData.Add ("streakCount", streakCount);
            jsonData.Add ("lastStreakCount", lastStreakCount);
            jsonData.Add ("mainUiRecordCount", mainUiRecordCount);
            jsonData.Add ("roundCount", roundCount);
            jsonData.Add ("mainUiRecordRoundCount", mainUiRecordRoundCount);
        }

        return jsonData;
    }

    public override void DeserializeFromJson (MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        if(data != null)
        {
            // Each missing key falls back to false or 0, the same values that Reset sets.
            isFirstOpened = data.GetBool("isFirstOpened", false);
            streakCount = data.GetInt("streakCount", 0);
            lastStreakCount = data.GetInt("lastStreakCount", 0);
            mainUiRecordCount = data.GetInt("mainUiRecordCount", 0);
            roundCount = data.GetInt("roundCount", 0);
            mainUiRecordRoundCount = data.GetInt("mainUiRecordRoundCount", 0);
        }
        else
        {
            // Null data resets every field, base fields included, to its default.
            Reset();
        }
    }

    public override void Reset ()
    {
        base.Reset();

        isFirstOpened = false;
        streakCount = 0;
        lastStreakCount = 0;
        mainUiRecordCount = 0;
        roundCount = 0;
        mainUiRecordRoundCount = 0;
    }
}
