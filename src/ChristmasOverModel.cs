/*
 * Holds the Christmas over cutscene state, which is kept apart from the login activity model: the
 * time at which the over cutscene is due, the collected progress, and whether the cutscene has
 * played. ChristmasLoginActivityController sets the time when the activity starts and the progress
 * on each collecting win. ChristmasActivityMapController reads HasPlayed to decide whether to
 * reapply skins. Only full data for the current user is saved or loaded.
 */
using System;
using UnityEngine;
using QuabeRex.Utils;

public class ChristmasOverModel : IDataModel
{
    private UserModel _userModel;
    public const bool ResHasDeleted = true;
    private long _overTime;
    private int _progress;
    private bool _hasPlayed;

    public long OverTime
    {
        get { return _overTime; }
        set { _overTime = value; }
    }

    public int Progress
    {
        get { return _progress; }
        set { _progress = value; }
    }
    public bool HasPlayed
    {
        get
        {
            // When no over time was ever scheduled, the cutscene counts as played, so users
            // without a scheduled over cutscene get no skin reapply.
            if (!_hasPlayed && OverTime == 0)
            {
                return true;
            }
            return _hasPlayed;
        }
        set
        {
            // Marking the cutscene played also clears progress; setting it to false keeps
            // progress.
            if (value)
            {
                Progress = 0;
            }
            _hasPlayed = value;
        }
    }

    public void SetOverCutsceneTime(long time)
    {
        // Due time is the current UTC timestamp plus the given remaining time plus the configured
        // duration. For example, 3600 left and a duration of 600 give now plus 4200.
        _overTime = TimeUtil.GetUTCTimestamp() + time + ChristmasLoginCommonConfig.Current.OverCutsceneDurationTime;
        _hasPlayed = false;
    }

    public void SetProgress(int progress)
    {
        _progress = progress;
    }

    public void ChangeUID()
    {
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        // Partial loads leave all three fields unchanged.
        if (type != UserDataDeserializeType.Full)
        {
            return;
        }
        _overTime = jsonData.GetLong("overTime", _overTime);
        _progress = jsonData.GetInt("progress", _progress);
        // A missing hasPlayed key reads as false, while the other two fields keep their current
        // values.
        _hasPlayed = jsonData.GetBool("hasPlayed", false);
    }

    public string GetMainKey()
    {
        return "ChristmasOverModel";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void Reset()
    {
        _overTime = 0;
        _progress = 0;
        _hasPlayed = false;
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        if (!(_userModel.CurrUser))
        {
            // 只存储本地用户的数据
            return null;
        }
        if (type != UserDataSerializeType.Full)
        {
            return null;
        }
        MTJSONObject jsonData = MTJSONObject.CreateDict();
        jsonData.Add("overTime", _overTime);
        jsonData.Add("progress", _progress);
        jsonData.Add("hasPlayed", _hasPlayed);
        return jsonData;
    }

    public void SetUserModel(UserModel user)
    {
        _userModel = user;
    }

    public int GetActivityProgress()
    {
        return 0;
    }
}
