/*
 * Persistent Valentine sale data: a per-day reward entry and a user model that adds the last
 * auto-show time and the gift purchase state to the base activity model's JSON.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;

[Serializable]
public struct ValentineBirdLoginRewardItem
{
    public int dayCount;
    public List<SystemAwardItem> rewards;

    /// <summary>
    /// 构造子
    /// </summary>
    /// <param name="dayCountValue">天数</param>
    /// <param name="rewardsValue">奖励</param>
    public ValentineBirdLoginRewardItem(int dayCountValue, List<SystemAwardItem> rewardsValue)
    {
        dayCount = dayCountValue;
        // Copies the list, so later changes to the argument don't affect this entry.
        rewards = new List<SystemAwardItem>();
        foreach (SystemAwardItem item in rewardsValue)
        {
            rewards.Add(item);
        }
    }
}

public class ValentineSaleActivityUserModel : ActivityUserModel
{
    public long lastAutoShowMainUITime;
    public int giftPurchaseState;

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once closed and the close cutscene has run, the base data is cleared and both fields are
        // left out, so the next load falls back to 0.
        MTJSONObject result = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            result.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
            result.Add("giftPurchaseState", giftPurchaseState);
        }
        return result;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        // Null data resets every field to its default.
        if (data != null)
        {
            lastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime", 0);
            giftPurchaseState = data.GetInt("giftPurchaseState", 0);
        }
        else
        {
            Reset();
        }
    }

    public override void Reset()
    {
        base.Reset();
        lastAutoShowMainUITime = 0;
        giftPurchaseState = 0;
    }
}
