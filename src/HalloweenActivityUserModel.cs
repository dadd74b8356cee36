/*
 * Per-player save state for the Halloween activity: stage progress, win counters, energy and its
 * recovery start time, cutscene and award flags per period, and play counts per level. Changes to
 * energyLeft are pushed to bound views through ModelBinder. The state is written to and read from
 * MTJSONObject with fixed keys. Per-period arrays are sized by
 * HalloweenActivityController.PERIOD_AMOUNT and are written under indexed keys.
 */
using UnityEngine;
using QuabeRex.Utils;

public class HalloweenActivityUserModel : ActivityUserModel
{
    /// <summary>
    /// 阶段
    /// </summary>
    public int period;
    /// <summary>
    /// 通过试玩关卡次数
    /// </summary>
    public int winCount;
    /// <summary>
    /// 上一阶段过关的试玩关卡次数
    /// </summary>
    public int lastWinCount;
    /// <summary>
    /// 历史总的过关的试玩关卡次数
    /// </summary>
    public int totalWinCount;

    /// <summary>
    /// 拥有的能量
    /// </summary>
    int _energyLeft;
    /// <summary>
    /// The setter raises "HalloweenActivity.energyCount" only when the value actually changes.
    /// Setting the same value, including during Reset or load, sends no notification.
    /// </summary>
    public int energyLeft
    {
        get { return _energyLeft; }
        set
        {
            if (_energyLeft != value)
            {
                _energyLeft = value;
                QuabeRex.ModelBinder.OnPropChanged("HalloweenActivity.energyCount", _energyLeft);
            }
        }
    }

    /// <summary>
    /// Null until SetIsGotPeriodAwards, Reset or DeserializeFromJson allocates it.
    /// GetIsGotPeriodAwards reads it directly without a null check.
    /// </summary>
    bool[] _isGotPeriodAwards;
    public long energyRecoverStartTime;

    public bool isHalloweenSceneOpenCutsceneTriggered;
    public bool isHalloweenSceneOpenCutsceneFinished;
    bool[] _periodCompleteCutsceneFinishedLog = new bool[HalloweenActivityController.PERIOD_AMOUNT];

    /// <summary>
    /// 最后一次自动显示主界面的时间
    /// </summary>
    public long lastAutoShowMainUITime;

    public bool hasGotHalloweenMapDeco;
    public bool isAutoLeaveAfterCompleteTriggered;

    /// <summary>
    /// JSON dict that maps a level number, stored as a string key, to the number of times it was
    /// played.
    /// </summary>
    MTJSONObject _levelPlayCount = MTJSONObject.CreateDict();

    public bool GetIsGotPeriodAwards(int period)
    {
        return _isGotPeriodAwards[period];
    }

    public void SetGotPeriodAwards(int period)
    {
        SetIsGotPeriodAwards(period, true);
    }

    void SetIsGotPeriodAwards(int period, bool value)
    {
        if (_isGotPeriodAwards == null)
        {
            _isGotPeriodAwards = new bool[HalloweenActivityController.PERIOD_AMOUNT];
        }
        _isGotPeriodAwards[period] = value;
    }

    public int GetLevelPlayCount(int level)
    {
        if (_levelPlayCount != null)
        {
            return _levelPlayCount.GetInt(level.ToString());
        }
        return 0;
    }

    /// <summary>
    /// Reads the current count, adds to it and writes it back under the same key. For example,
    /// level 12 at 2 plus 1 stores "12": 3. The dict is recreated if loading left it null.
    /// </summary>
    public void AddLevelPlayCount(int level, int addCount)
    {
        if (_levelPlayCount == null)
        {
            _levelPlayCount = MTJSONObject.CreateDict();
        }
        int temp = _levelPlayCount.GetInt(level.ToString());
        temp += addCount;
        _levelPlayCount.Add(level.ToString(), temp);
    }

    public int lastLevelShowVideoTutorial = -1;

    /// <summary>
    /// A period at or past the array length counts as finished, so callers get true instead of an
    /// index error for high periods.
    /// </summary>
    public bool GetIsPeriodCompleteCutsceneFinished(int period)
    {
        if (period < _periodCompleteCutsceneFinishedLog.Length)
        {
            return _periodCompleteCutsceneFinishedLog[period];
        }
        return true;
    }

    /// <summary>
    /// Periods beyond the array are ignored silently.
    /// </summary>
    public void SetPeriodCompleteCutsceneFinished(int period)
    {
        if (period < _periodCompleteCutsceneFinishedLog.Length)
        {
            _periodCompleteCutsceneFinishedLog[period] = true;
        }
    }

    public override void Reset()
    {
        base.Reset();
        period = 0;
        winCount = 0;
        lastWinCount = 0;
        totalWinCount = 0;
        // A reset player starts with full energy, and every per-period array is replaced with a
        // fresh all-false array.
        energyLeft = HalloweenActivityController.MAX_ENERGY_COUNT;
        energyRecoverStartTime = 0;
        lastLevelShowVideoTutorial = -1;
        isHalloweenSceneOpenCutsceneTriggered = isHalloweenSceneOpenCutsceneFinished = false;
        _periodCompleteCutsceneFinishedLog = new bool[HalloweenActivityController.PERIOD_AMOUNT];
        lastAutoShowMainUITime = 0;
        _isGotPeriodAwards = new bool[HalloweenActivityController.PERIOD_AMOUNT];
        _levelPlayCount = MTJSONObject.CreateDict();
        hasGotHalloweenMapDeco = false;
        isAutoLeaveAfterCompleteTriggered = false;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // The base data is built with clear when the caller asks for it, or once the activity is
        // closed and its close cutscene has been triggered. In that closed case none of the
        // Halloween fields below are written.
        MTJSONObject data = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            data.Add("period", period);
            data.Add("winCount", winCount);
            data.Add("lastWinCount", lastWinCount);
            data.Add("totalWinCount", totalWinCount);
            data.Add("energyLeft", energyLeft);
            data.Add("energyRecoverStartTime", energyRecoverStartTime);
            data.Add("lastLevelShowVideoTutorial", lastLevelShowVideoTutorial);
            data.Add("isHalloweenSceneOpenCutsceneTriggered", isHalloweenSceneOpenCutsceneTriggered);
            data.Add("isHalloweenSceneOpenCutsceneFinished", isHalloweenSceneOpenCutsceneFinished);
            // Each period flag is written under its own key, such as
            // "isP0CompleteCutsceneFinished" and "isP1CompleteCutsceneFinished", so the number of
            // keys follows PERIOD_AMOUNT.
            for (int i = 0; i < HalloweenActivityController.PERIOD_AMOUNT; i++)
            {
                data.Add("isP" + i + "CompleteCutsceneFinished", _periodCompleteCutsceneFinishedLog[i]);
            }
            data.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
            // Award flags are written only once the array exists. Loading then reads the missing
            // keys, and the flags come back as whatever GetBool returns for an absent key.
            if (_isGotPeriodAwards != null)
            {
                for (int i = 0; i < HalloweenActivityController.PERIOD_AMOUNT; i++)
                {
                    data.Add("isGotPeriodAwards" + i, _isGotPeriodAwards[i]);
                }
            }
            data.Add("levelPlayCount", _levelPlayCount);
            data.Add("hasGotHalloweenMapDeco", hasGotHalloweenMapDeco);
            data.Add("isAutoLeaveAfterCompleteTriggered", isAutoLeaveAfterCompleteTriggered);
        }
        return data;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            period = data.GetInt("period");
            winCount = data.GetInt("winCount");
            lastWinCount = data.GetInt("lastWinCount");
            totalWinCount = data.GetInt("totalWinCount");
            // Assigning through the property raises the energy-count change if the loaded value
            // differs from the current one.
            energyLeft = data.GetInt("energyLeft");
            energyRecoverStartTime = data.GetLong("energyRecoverStartTime");
            lastLevelShowVideoTutorial = data.GetInt("lastLevelShowVideoTutorial");
            isHalloweenSceneOpenCutsceneTriggered = data.GetBool("isHalloweenSceneOpenCutsceneTriggered");
            isHalloweenSceneOpenCutsceneFinished = data.GetBool("isHalloweenSceneOpenCutsceneFinished");
            for (int i = 0; i < HalloweenActivityController.PERIOD_AMOUNT; i++)
            {
                _periodCompleteCutsceneFinishedLog[i] = data.GetBool("isP" + i + "CompleteCutsceneFinished");
            }
            lastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime");
            for (int i = 0; i < HalloweenActivityController.PERIOD_AMOUNT; i++)
            {
                // Goes through SetIsGotPeriodAwards so the array is allocated if it is still null.
                SetIsGotPeriodAwards(i, data.GetBool("isGotPeriodAwards" + i));
            }

            // Takes the stored dict object directly. If the key is absent and this yields null,
            // GetLevelPlayCount returns 0 and AddLevelPlayCount recreates the dict.
            _levelPlayCount = data.Get("levelPlayCount");
            hasGotHalloweenMapDeco = data.GetBool("hasGotHalloweenMapDeco");
            isAutoLeaveAfterCompleteTriggered = data.GetBool("isAutoLeaveAfterCompleteTriggered");
        }
        else
        {
            // Null data means no saved state, so every field goes back to its default values.
            Reset();
        }
    }
}
