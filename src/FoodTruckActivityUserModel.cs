using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Saved progress of the food truck event: food served and the stage (0 before the middle
/// cutscene, 1 after it, 2 in the second half).
/// </summary>
public class FoodTruckActivityUserModel : ActivityUserModel
{
    public int foodCount;
    public int period;

    public void AddFood()
    {
        foodCount++;
    }

    /// <summary>
    /// The rewards for reaching count food, from the "awards" of the event's config (a dict keyed
    /// by food count holding award rows); empty when there are none.
    /// </summary>
    public List<SystemAwardItem> GetAwardsConfig(int count)
    {
        List<SystemAwardItem> awards = new List<SystemAwardItem>();
        ActivityConfig config = Singleton<ActivityManager>.Instance.GetConfig(ActivityType.DailyEvent_FoodTruck_B);
        if (config == null)
        {
            return awards;
        }
        MTJSONObject allAwards = config.SerializeToJson().Get("awards");
        MTJSONObject rows = allAwards == null ? null : allAwards.Get(count.ToString());
        if (rows != null && rows.isList)
        {
            for (int i = 0; i < rows.count; i++)
            {
                awards.Add(new SystemAwardItem(rows[i]));
            }
        }
        return awards;
    }

    public override void Reset()
    {
        base.Reset();
        foodCount = 0;
        period = 0;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("foodCount", foodCount);
            json.Add("period", period);
        }
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            foodCount = data.GetInt("foodCount", 0);
            period = data.GetInt("period", 0);
        }
    }
}
