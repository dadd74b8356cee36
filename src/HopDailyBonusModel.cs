/*
 * Keeps a player's daily bonus progress: which cycle day comes next, when the last claim happened,
 * whether the home-screen tip was shown today, and what was granted on each cycle day. Check
 * decides whether a bonus is available now, and Claim records one and advances the day. The JSON
 * methods save and restore the same fields. Times come from TimeManager server time, and
 * TimeManager.IsCrossDayServer decides day changes.
 */
using QuabeRex;
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine;

public class HopDailyBonusModel
{
    /// <summary>
    /// Length of the reward cycle in days; dayIndexInCycle wraps dayIndex into the range 1 to
    /// CYCLE_COUNT.
    /// </summary>
    public const int CYCLE_COUNT = 5;

    public const int CYCLE_TIME = 72000;// 20*60*60

    public bool hasShowTipToday = false;//主页每日奖励前置弹出标记

    public int nextShowTime = -1;
    public long lastShowTime = -1;

    /// <summary>
    /// Maps the ever-growing 1-based dayIndex onto the cycle: dayIndex 5 gives 5, 6 gives (5 % 5) +
    /// 1 = 1, and 7 gives 2.
    /// </summary>
    public int dayIndexInCycle
    {
        get
        {
            return (dayIndex - 1) % CYCLE_COUNT + 1;
        }
    }

    /// <summary>
    /// Only grows, one step per Claim, and goes back to 1 on Reset.
    /// </summary>
    public int dayIndex = 1;

    public long lastShowTipTime = -1;//记录显示前置提示的时间

    public List<DailyRewardDataItem> _dailyRewardData = new List<DailyRewardDataItem>();

    /// <summary>
    /// Checks run in this order: the cheat switch wins, then the level gate, then the time rule.
    /// The first claim waits until server time passes install time plus the first-day delay; later
    /// claims need a day change since lastShowTime.
    /// </summary>
    public bool Check(int dayIndex)
    {
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.IsCheat
            && CheatPanel.dailyBonusAlwaysOpen)
        {
            return true;
        }

		if (nextShowTime == -1)
		{
			// Filled from install time the first time Check runs without a saved value.
			nextShowTime = (int)Singleton<GameManager>.Instance.User.InstallTime + CommonConfig.dailyBonusTimeFirstDayMinutes * 60;
		}

        // With an enable level of 10, a CurrMaxLevel of 8 (8 + 1 < 10) still blocks the bonus,
        // while 9 lets it through.
        if (Singleton<GameManager>.Instance.User.CurrMaxLevel + 1 < CommonConfig.dailyBonuesEnableLevel)
            return false;

        bool ret = false;
        if (lastShowTime == -1)
        {
            ret = Singleton<TimeManager>.Instance.ServerTime > Singleton<GameManager>.Instance.User.InstallTime + CommonConfig.dailyBonusTimeFirstDayMinutes * 60;
        }
        else
        {
            ret = TimeManager.IsCrossDayServer(lastShowTime);
        }

        //跨天重置已显示的标记
        if (ret && TimeManager.IsCrossDayServer(lastShowTipTime))
        {
            hasShowTipToday = false;
        }

        return ret;
    }

	//标记今日已显示前置消息
	public void MarkHasShowTipToday()
	{
		hasShowTipToday = true;
        lastShowTipTime = Singleton<TimeManager>.Instance.ServerTime;
	}

	/// <summary>
	/// Stores the rewards under the current cycle day, replacing that day's entry from an earlier
	/// cycle, so _dailyRewardData holds at most one entry per cycle day. The day then advances, and
	/// the new dayIndex is passed to the achievement check.
	/// </summary>
	public void Claim(List<SystemAwardItem> rewards)
    {
        // nextShowTime comes from the UTC clock plus 20 hours, while the two other times use
        // server time; Check decides availability from lastShowTime, not from this value.
        nextShowTime = (int)TimeUtil.GetUTCTimestamp() + CYCLE_TIME;
        lastShowTime = Singleton<TimeManager>.Instance.ServerTime;
        // Setting the tip time here as well means the next Check that finds a new day also clears
        // hasShowTipToday.
        lastShowTipTime = Singleton<TimeManager>.Instance.ServerTime;

        DailyRewardDataItem oldData = _dailyRewardData.Find((DailyRewardDataItem obj) => { return obj._dayIndex == dayIndexInCycle; });
        if (oldData != null)
        {
            _dailyRewardData.Remove(oldData);
        }

        _dailyRewardData.Add(new DailyRewardDataItem(dayIndexInCycle, rewards));

        ++dayIndex;

        Singleton<UnitySocial>.Instance.TryDailyBoundsIndexAchievement(dayIndex);
    }

	/// <summary>
	/// Missing keys fall back to the same values Reset uses. The saved reward list replaces the
	/// in-memory one only when it is a non-empty list, and entries with no rewards are skipped.
	/// </summary>
	public void DeserializeFromJson(QuabeRex.Utils.MTJSONObject curJson)
	{
		nextShowTime = curJson.GetInt ("nextShowTime", -1);
		lastShowTime = curJson.GetLong ("lastShowTime", -1);
		dayIndex = curJson.GetInt ("dayIndex", 1);
		hasShowTipToday = curJson.GetBool ("hasShowTipToday", false);
		lastShowTipTime = curJson.GetLong ("lastShowTipTime", -1);

		QuabeRex.Utils.MTJSONObject dailyRewardDataJson = curJson.Get ("dailyRewardData");
		if (dailyRewardDataJson != null && dailyRewardDataJson.isList)
		{
            List<QuabeRex.Utils.MTJSONObject> _reward = dailyRewardDataJson.list;
            if (_reward != null && _reward.Count > 0)
            {
                _dailyRewardData.Clear();
                for (int i = 0; i < _reward.Count; i++)
                {
					QuabeRex.Utils.MTJSONObject rewardData = _reward[i];
                    // Holds the entry's cycle day; inside the loop this local hides the dayIndex
                    // field.
                    int dayIndex = rewardData.GetInt("dayIndex", 0);
                    List<SystemAwardItem> rewards = new List<SystemAwardItem>();
					List<QuabeRex.Utils.MTJSONObject> rewardsJson = rewardData.Get ("rewards").list;
					for(int j = 0; j < rewardsJson.Count; j++)
					{
						SystemAwardItem item = new SystemAwardItem(rewardsJson[j]);
						rewards.Add(item);
					}
                    if (rewards.Count > 0)
                    {
                        _dailyRewardData.Add(new DailyRewardDataItem(dayIndex, rewards));
                    }
                }
            }
		}
	}

	/// <summary>
	/// Scalar fields are written as strings, and each reward keeps type, subType, num and
	/// trackSource. Days with an empty reward list are left out, which matches DeserializeFromJson
	/// dropping such entries.
	/// </summary>
	public QuabeRex.Utils.MTJSONObject SerializeToJson ()
    {
		QuabeRex.Utils.MTJSONObject result = QuabeRex.Utils.MTJSONObject.CreateDict ();

		result.Set ("nextShowTime", nextShowTime.ToString());
		result.Set ("lastShowTime", lastShowTime.ToString());
		result.Set ("dayIndex", dayIndex.ToString());
		result.Set ("hasShowTipToday", hasShowTipToday.ToString());
        result.Set("lastShowTipTime", lastShowTipTime.ToString());

		QuabeRex.Utils.MTJSONObject dataJson = QuabeRex.Utils.MTJSONObject.CreateList();
		if(_dailyRewardData.Count > 0)
		{
			for (int i = 0; i < _dailyRewardData.Count; i++)
			{
				QuabeRex.Utils.MTJSONObject rewardData = QuabeRex.Utils.MTJSONObject.CreateDict();
				rewardData.Set ("dayIndex", _dailyRewardData[i]._dayIndex.ToString());
				QuabeRex.Utils.MTJSONObject rewardsJson = QuabeRex.Utils.MTJSONObject.CreateList();
				if(_dailyRewardData[i]._reward.Count > 0)
				{
					List<SystemAwardItem> rewards = _dailyRewardData[i]._reward;
					for(int j = 0; j < rewards.Count; j++)
					{
						QuabeRex.Utils.MTJSONObject item = QuabeRex.Utils.MTJSONObject.CreateDict();
						item.Set("type", (int)rewards[j].type);
						item.Set("subType", rewards[j].subType.ToString());
						item.Set("num", rewards[j].num);
						item.Set("trackSource", (int)rewards[j].trackSource);
						rewardsJson.Add(item);
					}
					rewardData.Set ("rewards", rewardsJson);
					dataJson.Add (rewardData);
				}
			}
		}
		result.Set ("dailyRewardData", dataJson);
        return result;
    }

	/// <summary>
	/// Returns to a new player's state, using the same defaults DeserializeFromJson uses for
	/// missing keys.
	/// </summary>
	public void Reset()
	{
		nextShowTime = -1;
		lastShowTime = -1;
		dayIndex = 1;
		hasShowTipToday = false;
		lastShowTipTime = -1;
		_dailyRewardData.Clear ();
	}
}
