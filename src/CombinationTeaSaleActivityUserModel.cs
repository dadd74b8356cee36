/*
 * Saves lastAutoShowMainUITime and giftPurchaseState on top of the base activity data for the tea
 * sale. After the activity is closed with its close cutscene triggered, the base is asked to clear
 * and these two fields are not written.
 */
using QuabeRex.Utils;

public class CombinationTeaSaleActivityUserModel : ActivityUserModel
{
    public long lastAutoShowMainUITime = 0;
    /// <summary>
    /// 0 means unbought; after a successful purchase the promotion writes 1 and UpdateGift no
    /// longer caches the gift.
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
            // Absent keys default to 0; a null object runs Reset instead.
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
