/*
 * Saved state for the clock combination sale. It adds the last auto-popup time and a purchase
 * state (0 not bought, 1 bought) to the base activity model, and writes both to JSON only while
 * the activity is not both closed and past its close cutscene trigger.
 */
using QuabeRex;
using QuabeRex.Utils;
/// <summary>
/// 组合促销――座钟礼包活动用户数据
/// </summary>
public class CombinationClockSaleActivityUserModel : ActivityUserModel
{
    public long lastAutoShowMainUITime = 0;
    //购买状态   0 -》 未曾触发  1-》已购买
    public int giftPurchaseState = 0; 
    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once closed with the close cutscene triggered, the base is asked to clear and the two
        // extra fields are left out of the JSON.
        MTJSONObject json = base.SerializeToJson(clear || isClosed && isCloseCutsceneTriggered);
        // ReSharper disable once InvertIf
        if (!isClosed || !isCloseCutsceneTriggered) {
            json.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
            json.Add("giftPurchaseState", giftPurchaseState);
        }
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null) {
            lastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime");
            giftPurchaseState = data.GetInt("giftPurchaseState");
        } else {
            Reset();
        }
    }
    
    public override void Reset()
    {
        base.Reset();
        this.lastAutoShowMainUITime = 0;
       giftPurchaseState = 0; 
    }
}
