/*
 * Saves the Christmas sale state on top of the base activity model: the time of the last automatic
 * panel popup, a 0/1 purchase flag for each of the four gift slots, and lastPurchasedNum. Once the
 * activity is closed and its close cutscene triggered, serialization asks the base to clear and
 * leaves these fields out, so a later load reads them back as 0.
 */
using QuabeRex.Utils;
public class ChristmasSaleActivityUserModel : ActivityUserModel
{
    public long lastAutoShowMainUITime;
    public int firstGiftPurchaseState;
    public int secondGiftPurchaseState;
    public int thirdGiftPurchaseState;
    public int fourthGiftPurchaseState;
    public int lastPurchasedNum;

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Both conditions must hold for clearing; a closed activity whose close cutscene has not
        // been triggered still saves every field.
        MTJSONObject dataJson = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            dataJson.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
            dataJson.Add("firstGiftPurchaseState", firstGiftPurchaseState);
            dataJson.Add("secondGiftPurchaseState", secondGiftPurchaseState);
            dataJson.Add("thirdGiftPurchaseState", thirdGiftPurchaseState);
            dataJson.Add("fourthGiftPurchaseState", fourthGiftPurchaseState);
            dataJson.Add("lastPurchasedNum", lastPurchasedNum);
        }
        return dataJson;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            lastAutoShowMainUITime = data.GetLong("lastAutoShowMainUITime", 0);
            firstGiftPurchaseState = data.GetInt("firstGiftPurchaseState", 0);
            secondGiftPurchaseState = data.GetInt("secondGiftPurchaseState", 0);
            thirdGiftPurchaseState = data.GetInt("thirdGiftPurchaseState", 0);
            fourthGiftPurchaseState = data.GetInt("fourthGiftPurchaseState", 0);
            lastPurchasedNum = data.GetInt("lastPurchasedNum", 0);
        }
        else
        {
            // Missing data resets every field to 0 instead of keeping the previous values.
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
        lastPurchasedNum = 0;
    }
}
