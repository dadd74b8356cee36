/*
 * Saved per-user state of the sale: purchase flags for the four tiers (0 not bought, non-zero
 * bought) and the time of the last auto-shown panel. On load and reset, the first flag is
 * overwritten from the user's purchase record when the activity manager and user exist; the other
 * flags come from saved data only.
 */
using QuabeRex.Utils;
using UnityEngine;

public class ThanksGivingSaleActivityUserModel : ActivityUserModel
{
    public long lastAutoShowMainUITime;
    public int firstGiftPurchaseState;//同步有兑换记录的服务器状态
    public int secondGiftPurchaseState;//本地会记录购买状态，用于玩家买完但是离线的情况
    public int thirdGiftPurchaseState;
    public int fourthGiftPurchaseState;

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // When the activity is closed and its close cutscene has run, the base is asked to clear
        // and the tier fields are left out.
        MTJSONObject json = base.SerializeToJson(clear || isClosed && isCloseCutsceneTriggered);
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
            json.Add("firstGiftPurchaseState", firstGiftPurchaseState);
            json.Add("secondGiftPurchaseState", secondGiftPurchaseState);
            json.Add("thirdGiftPurchaseState", thirdGiftPurchaseState);
            json.Add("fourthGiftPurchaseState", fourthGiftPurchaseState);
        }

        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            // Missing keys default to 0, so a save without them reads as nothing bought.
            lastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime", 0L);
            firstGiftPurchaseState = data.GetInt("firstGiftPurchaseState", 0);
            secondGiftPurchaseState = data.GetInt("secondGiftPurchaseState", 0);
            thirdGiftPurchaseState = data.GetInt("thirdGiftPurchaseState", 0);
            fourthGiftPurchaseState = data.GetInt("fourthGiftPurchaseState", 0);
            // Without the activity manager or a user, the saved first flag is kept as read.
            if (QuabeRex.Singleton<ActivityManager>.Instance == null)
                return;

            if (QuabeRex.Singleton<GameManager>.Instance.User == null)
                return;
            
            bool hasPurchasedFirstGift = 
                QuabeRex.Singleton<GameManager>.Instance.User.HasPurchasedIAPKey(PromotionThanksGiving.Instance.FirstGift.iapKey);
            if (hasPurchasedFirstGift)
            {
                firstGiftPurchaseState = 1;
            }
            else
            {
                firstGiftPurchaseState = 0;
            }
        }
        else
        {
            // Null data resets every field, including the purchase-record check in Reset.
            Reset();
        }
    }
    
    public override void Reset()
    {
        base.Reset();
        lastAutoShowMainUITime = 0;
        firstGiftPurchaseState = 0;
        secondGiftPurchaseState = 0;
        thirdGiftPurchaseState = 0;
        fourthGiftPurchaseState = 0;
        if (QuabeRex.Singleton<ActivityManager>.Instance == null)
            return;
        if (QuabeRex.Singleton<GameManager>.Instance.User == null)
            return;
        bool hasPurchasedFirstGift = 
            QuabeRex.Singleton<GameManager>.Instance.User.HasPurchasedIAPKey(PromotionThanksGiving.Instance.FirstGift.iapKey);
        if (hasPurchasedFirstGift)
        {
            firstGiftPurchaseState = 1;
        }
        else
        {
            firstGiftPurchaseState = 0;
        }
    }
}
