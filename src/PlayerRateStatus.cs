/*
 * Holds how often the rating prompt has been shown plus two flags, and saves or loads them as a
 * JSON dictionary under fixed keys.
 */
using QuabeRex.Utils;

/// <summary>
/// 玩家评分并且反馈或者提交app store用户统计状态信息
/// </summary>
public class PlayerRateStatus
{
    private int _times;
    private bool _triggedOnAnyTaskFinished;
    private bool _needPopUpBox;

    public PlayerRateStatus()
    {
    }

    /// <summary>
    /// 弹出打分框次数
    /// </summary>
    public int Times
    {
        get { return _times; }
        set { _times = value; }
    }

    public bool TriggerOnAnyTaskFinished
    {
        get { return _triggedOnAnyTaskFinished; }
        set { _triggedOnAnyTaskFinished = value; }
    }

    public bool NeedPopUpBox
    {
        get { return _needPopUpBox; }
        set { _needPopUpBox = value; }
    }

    /// <summary>
    /// Returns every field to the value a new instance starts with.
    /// </summary>
    public void Reset()
    {
        _times = 0;
        _triggedOnAnyTaskFinished = false;
        _needPopUpBox = false;
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        // These keys differ from the field names and must stay identical to those written by
        // SerializeToJson for a save to load back.
        _times = curJson.GetInt("playerRateTimes");
        _triggedOnAnyTaskFinished = curJson.GetBool("triggerOnTask");
        _needPopUpBox = curJson.GetBool("needPopUpBox");
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject obj = MTJSONObject.CreateDict();
        obj.Set("playerRateTimes", _times);
        obj.Set("triggerOnTask", _triggedOnAnyTaskFinished);
        obj.Set("needPopUpBox", NeedPopUpBox);
        return obj;
    }
}
