/*
 * Stores the package sale's per-user activity data: the time of the last automatic main UI display
 * and a gift purchase state. The data is written to and read from JSON on top of the base model's
 * fields, and once the activity is closed with its close cutscene triggered, it is written in
 * cleared form.
 */
using QuabeRex.Utils;
/// <summary>
/// 礼包促销活动用户数据
/// </summary>
public class CombinationPackageSaleActivityUserModel : ActivityUserModel
{
    /// <summary>
    /// 上次自动打开活动主界面时间
    /// </summary>
    public long lastAutoShowMainUITime;
    /// <summary>
    /// 礼包购买状态 0-未购买 1-正在购买 2-购买完成
    /// </summary>
    public int giftPurchaseState = 0;

    #region overrides

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // The base serializes in cleared form when asked to, or when isClosed and
        // isCloseCutsceneTriggered are both true. For example, closed with the trigger set gives
        // clear=true, and the two fields below are left out.
        var obj = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        // This is the inverse of the closed-and-triggered test above, so the extra fields are
        // written exactly when the base was not forced to clear.
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            obj.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
            obj.Add("giftPurchaseState", giftPurchaseState);
        }

        return obj;
    }


    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            lastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime");
            giftPurchaseState = data.GetInt("giftPurchaseState");
        }
        else
        {
            // Null data resets both this model's fields and the base fields to their defaults.
            Reset();
        }
    }

    public override void Reset()
    {
        base.Reset();
        lastAutoShowMainUITime = 0;
        giftPurchaseState = 0;
    }

    #endregion
}
