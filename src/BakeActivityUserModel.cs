/*
 * Saved state of the baking event. It holds per-group cake and reward counts for five groups, the
 * daily cake tally with its reset time and alert flag, and the cake picked for the current level
 * with whether it was collected. Groups are numbered 1–5 and stored at index group − 1; groups out
 * of that range read as 0 and are ignored on write. Counts are saved under the keys cakeCount0–4
 * and rewardCount0–4. awardsCache is never written to JSON, so it lasts only for the session.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

public class BakeActivityUserModel : ActivityUserModel
{
    public int levelPassedCount;      // 已成功通关的次数
    /// <summary>
    /// The controller compares this with lastRefreshTime so the intro opens once per day.
    /// </summary>
    public long lastAutoShowMainUITime;
    public int cakesCountOneDay;
    public bool hasAlertedMaxCakeCount;
    /// <summary>
    /// The controller's Refresh sets this when a local day has passed since the stored time.
    /// </summary>
    public long lastResetDailyCakesCountTime;
    private int[] _cakeCount = new int[5];    // 不能直接序列化C#数组
    private int[] _rewardCount = new int[5];  // 不能直接序列化C#数组
    public int lastLevelCakeGroup;  // 关卡开始时随机的蛋糕组
    public int lastLevelCake;   // 关卡开始时随机的蛋糕
    public bool lastLevelCakeGot;   // 过关后是否获得了蛋糕
    public List<SystemAwardItem> awardsCache;

    public int GetTotalRewardCount()
    {
        int total = 0;
        for (int i = 0; i < 5; i++)
        {
            total += _rewardCount[i];
        }
        return total;
    }

    public int GetRewardCount(int group)
    {
        if (group >= 1 && group <= 5)
        {
            return _rewardCount[group - 1];
        }
        return 0;
    }

    public void AddRewardCount(int group, int addCount)
    {
        if (group >= 1 && group <= 5)
        {
            _rewardCount[group - 1] += addCount;
        }
    }

    public int GetTotalCakeCount()
    {
        int total = 0;
        for (int i = 0; i < 5; i++)
        {
            total += _cakeCount[i];
        }
        return total;
    }

    public int GetCakeCount(int group)
    {
        if (group >= 1 && group <= 5)
        {
            return _cakeCount[group - 1];
        }
        return 0;
    }

    public void AddCakeCount(int group, int addCount)
    {
        if (group >= 1 && group <= 5)
        {
            _cakeCount[group - 1] += addCount;
            // The daily tally rises by one per accepted call, whatever addCount is.
            cakesCountOneDay += 1;
        }
    }

    public override void Reset()
    {
        base.Reset();
        levelPassedCount = 0;
        lastAutoShowMainUITime = 0;
        cakesCountOneDay = 0;
        hasAlertedMaxCakeCount = false;
        lastResetDailyCakesCountTime = 0;
        _cakeCount = new int[5];
        _rewardCount = new int[5];
        lastLevelCakeGroup = 0;
        lastLevelCake = 0;
        lastLevelCakeGot = false;
        awardsCache = null;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once the event is closed and its close cutscene triggered, the base is asked to clear
        // and none of the fields below are written.
        MTJSONObject json = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));

        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("levelPassedCount", levelPassedCount);
            json.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
            json.Add("cakesCountOneDay", cakesCountOneDay);
            json.Add("hasAlertedMaxCakeCount", hasAlertedMaxCakeCount);
            json.Add("lastResetDailyCakesCountTime", lastResetDailyCakesCountTime);
            for (int i = 0; i < 5; ++i)
            {
                json.Add("cakeCount" + i, _cakeCount[i]);
                json.Add("rewardCount" + i, _rewardCount[i]);
            }
            json.Add("lastLevelCakeGroup", lastLevelCakeGroup);
            json.Add("lastLevelCake", lastLevelCake);
            json.Add("lastLevelCakeGot", lastLevelCakeGot);
        }

        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        // Missing keys fall back to 0 or false, and null data resets everything through Reset.
        if (data != null)
        {
            levelPassedCount = data.GetInt("levelPassedCount", 0);
            lastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime", 0);
            cakesCountOneDay = data.GetInt("cakesCountOneDay", 0);
            hasAlertedMaxCakeCount = data.GetBool("hasAlertedMaxCakeCount", false);
            lastResetDailyCakesCountTime = data.GetLong("lastResetDailyCakesCountTime", 0);
            for (int i = 0; i < 5; ++i)
            {
                _cakeCount[i] = data.GetInt("cakeCount" + i, 0);
                _rewardCount[i] = data.GetInt("rewardCount" + i, 0);
            }
            lastLevelCakeGroup = data.GetInt("lastLevelCakeGroup", 0);
            lastLevelCake = data.GetInt("lastLevelCake", 0);
            lastLevelCakeGot = data.GetBool("lastLevelCakeGot", false);
        }
        else
        {
            this.Reset();
        }
    }
}
