/*
 * Per-user winter sale data saved along with the activity base model: the last auto-show time of
 * the main panel and the gift purchase state, 0 before a purchase and 1 after.
 */
using QuabeRex.Utils;

public class WinterSaleActivityUserModel : ActivityUserModel
{
	public long lastAutoShowMainUITime;
	public int giftPurchaseState;

	public override MTJSONObject SerializeToJson(bool clear = false)
	{
		// Once the activity is closed and its close cutscene has played, the base is asked to
		// clear and both fields are left out of the JSON.
		MTJSONObject json = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
		if (!isClosed || !isCloseCutsceneTriggered)
		{
			json.Add("lastAutoShowMainUITime", lastAutoShowMainUITime);
			json.Add("giftPurchaseState", giftPurchaseState);
		}
		return json;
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
			// Null data resets both fields to 0.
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
