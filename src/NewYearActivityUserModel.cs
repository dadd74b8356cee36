/*
 * Adds two saved fields to the activity user model, a last auto-show time for the main UI and a
 * gift purchase state; both are stored under fixed keys, read with a default of 0 and zeroed on
 * reset.
 */
using QuabeRex.Utils;

public class NewYearActivityUserModel : ActivityUserModel
{
    public const string PARAM_LAST_AUTO_SHOW_MAIN_UI_TIME = "lastAutoShowMainUITime";
    public long lastAutoShowMainUITime;
    public const string PARAM_GIFT_PURCHASE_STATE = "giftPurchaseState";
    public int giftPurchaseState;

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once the activity is closed and its close cutscene has triggered, the base is asked to
        // clear and the two fields are left out; otherwise both are written.
        MTJSONObject data = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            data.Add(PARAM_LAST_AUTO_SHOW_MAIN_UI_TIME, lastAutoShowMainUITime);
            data.Add(PARAM_GIFT_PURCHASE_STATE, giftPurchaseState);
        }
        return data;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            lastAutoShowMainUITime = data.GetLong(PARAM_LAST_AUTO_SHOW_MAIN_UI_TIME,0);
            giftPurchaseState = data.GetInt(PARAM_GIFT_PURCHASE_STATE, 0);
        }            
        else
            Reset();
    }

    public override void Reset()
    {
        base.Reset();
        lastAutoShowMainUITime = 0;
        giftPurchaseState = 0;
    }
}
