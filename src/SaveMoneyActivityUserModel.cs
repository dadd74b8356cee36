/*
 * Holds the SaveMoney activity's saved money, previous amount and auto-popup flag, and reads and
 * writes them as JSON alongside the base activity data. It also declares ConfirmBoxInfo, an alert
 * info that carries a count and an icon.
 */
using UnityEngine;
using QuabeRex.Purchase;
using QuabeRex.Utils;

public class ConfirmBoxInfo: AlertInfo
{
	public int num;

	public Sprite icon;
}

public class SaveMoneyActivityUserModel: ActivityUserModel
{
	// Current money
	public int money;
	// Last money
	public int lastMoney;
	// Whether has atuto popup
	public bool hasAutoPopup;

	/// <summary>
	/// With updateLastMoney true, the previous total is saved before adding. For example, 30 plus
	/// 20 gives lastMoney 30 and money 50. A negative amount lowers the total.
	/// </summary>
	public void AddMoney(int money, bool updateLastMoney = true)
	{
		if (updateLastMoney)
		{
			this.lastMoney = this.money;
		}

		this.money += money;
		Tracker.Instance.TrackGotPiggyCoin (money, this.money);
	}

	public override void Reset()
	{
		base.Reset();
		money = 0;
		lastMoney = 0;
		hasAutoPopup = false;
	}

	public override MTJSONObject SerializeToJson(bool clear = false)
	{
		// Once the model is closed and the close cutscene has triggered, the base is asked to
		// clear and only money is written. Otherwise all three fields are saved.
		MTJSONObject obj = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
		if (isClosed && isCloseCutsceneTriggered)
		{
			obj.Add ("money", money);
		}
		else
		{
			obj.Add("money", money);
			obj.Add("lastMoney", lastMoney);
			obj.Add("hasAutoPopup", hasAutoPopup);
		}

		return obj;
	}

	public override void DeserializeFromJson(MTJSONObject data)
	{
		base.DeserializeFromJson(data);
		// Null data resets every field, base fields included, to its default.
		if (data != null)
		{
			money = data.GetInt("money");
			lastMoney = data.GetInt("lastMoney");
			hasAutoPopup = data.GetBool("hasAutoPopup");
		}
		else
		{
			Reset();
		}
	}
}
