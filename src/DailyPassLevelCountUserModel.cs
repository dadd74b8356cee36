/*
 * Counts levels passed per local day and exposes the previous day's total, rolling the running
 * count over whenever a read or a pass finds the day has changed. Only the S3 serialization type
 * saves or loads the three persisted fields; the cheat setter overwrites the exposed count
 * directly.
 */
using QuabeRex.Utils;
using UnityEngine;

public class DailyPassLevelCountUserModel : IDataModel
{
    /// <summary>
    /// Returns the last finished day's count, not today's running count.
    /// </summary>
    public int DailyPassLevelCount
    {
        get 
        {
            CheckCrossDay();
            return _lastDailyPassLevelCount;
        } 
    }

    private int _lastDailyPassLevelCount;       // 上一个日期的每日通关数
    private int _currDailyPassLevelCount;       // 当前日期的每日通关数
    private long _currDailyPassLevelCheckTime;  // 当前日期的记录时间
    /// <summary>
    /// Timestamp of the last CheckCrossDay run; it is not saved, and it is cleared on load and
    /// reset so the next read checks again.
    /// </summary>
    private long _lastCheckTime;
    private UserModel _user;

    public void OnPassLevel()
    {
        // Rolls over before counting, so a pass after a day change goes into the new day.
        CheckCrossDay();
        _currDailyPassLevelCount++;
    }

    // 每日活动通关数的切换
    private void CheckCrossDay()
    {
        long currTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp(true);
        // Repeated calls within one timestamp value skip the day check.
        if (_lastCheckTime == currTime)
        {
            return;
        }

        _lastCheckTime = currTime;

        if (TimeManager.IsCrossDayLocal(_currDailyPassLevelCheckTime))
        {
            // A day with no passes doesn't overwrite the older total: last 5 and current 0 keep 5,
            // while current 3 makes last 3.
            if (_currDailyPassLevelCount > 0)
            {
                _lastDailyPassLevelCount = _currDailyPassLevelCount;
            }
            _currDailyPassLevelCount = 0;
            _currDailyPassLevelCheckTime = currTime;
        }
    }

#region 作弊 begin

    public void CheatSetDailyPassLevelCount(string countText)
    {
        int count;
        if (int.TryParse(countText, out count))
        {
            // Negative input is stored as 0; non-numeric input raises an alert whose every button
            // quits the game.
            _lastDailyPassLevelCount = Mathf.Max(count, 0);
        }
        else
        {
            AlertInfo alertInfo = new AlertInfo();
            alertInfo.content = "illegal value, please input nums";
            alertInfo.escapeEvent = alertInfo.onCancel = alertInfo.onClose = alertInfo.onEnsure = GameManager.QuitGame;
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, alertInfo, AlertType.Close);
        }
    }

#endregion 作弊 end

#region IDataModel
    public string GetMainKey()
    {
        return "DailyPassLevelCount";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }
    public void SetUserModel(UserModel user)
    {
        _user = user;
    }
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (UserDataSerializeType.S3 == type)
        {
            MTJSONObject result = MTJSONObject.CreateDict();
            result.Add("lastDailyPassLevelCount", _lastDailyPassLevelCount);
            result.Add("currDailyPassLevelCount", _currDailyPassLevelCount);
            result.Add("currDailyPassLevelCheckTime", _currDailyPassLevelCheckTime);
            return result;
        }

        // Other serialization types save nothing for this model.
        return null;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (UserDataDeserializeType.S3 == type)
        {
            if (jsonData != null)
            {
                _lastDailyPassLevelCount = jsonData.GetInt("lastDailyPassLevelCount");
                _currDailyPassLevelCount = jsonData.GetInt("currDailyPassLevelCount");
                _currDailyPassLevelCheckTime = jsonData.GetLong("currDailyPassLevelCheckTime");
                // Cleared so the first read after loading runs the day check instead of being
                // skipped.
                _lastCheckTime = 0;
            }
        }
    }

    public void Reset()
    {
        _lastDailyPassLevelCount = 0;
        _currDailyPassLevelCount = 0;
        _currDailyPassLevelCheckTime = 0;
        _lastCheckTime = 0;
    }

    public void ChangeUID()
    {
    }

    public override string ToString()
    {
        return string.Format("lastDailyPassLevelCount = {0}, currDailyPassLevelCount = {1}, currDailyPassLevelCheckTime = {2}, lastCheckTime = {3}", _lastDailyPassLevelCount, _currDailyPassLevelCount, _currDailyPassLevelCheckTime, _lastCheckTime);
    }
#endregion

}
