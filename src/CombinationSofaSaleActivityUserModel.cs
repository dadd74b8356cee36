/*
 * Adds lastAutoShowMainUITime and giftPurchaseState to the base activity save data for the sofa
 * sale. Once the activity is closed with its close cutscene triggered, both fields are left out
 * and the base is asked to clear.
 */
using QuabeRex.Utils;

public class CombinationSofaSaleActivityUserModel : ActivityUserModel
{
    public long lastAutoShowMainUITime = 0;
    /// <summary>
    /// 0 while the bundle is unbought; the promotion sets 1 after a successful purchase, and
    /// UpdateGift then stops caching the gift.
    /// </summary>
    public int giftPurchaseState = 0;
    
    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject retJson = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            retJson.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
            retJson.Add("giftPurchaseState", giftPurchaseState);
        }
        return retJson;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);

        if (data != null)
        {
            // Missing keys read as 0; a null object resets every field instead.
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
