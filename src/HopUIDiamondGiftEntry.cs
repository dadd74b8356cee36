/*
 * Map button that is visible while the daily promotion is open and its assets are ready, and that
 * counts down the current gift's remaining seconds. It follows PromotionDaily through the
 * "PromotionDaily.StateChanged" event and re-checks on resume and on click. A click opens the sale
 * gift box for the current gift.
 */
using UnityEngine;
using UnityEngine.UI;

public class HopUIDiamondGiftEntry : MapButtonEntry
{
	public Text text_time;

	private float _leftTime = -1f;

	private int _lastLeftTime = -1;

	protected override void Awake()
	{
		base.Awake();
		OnStateChanged(PromotionDaily.Instance.IsOpen);
		QuabeRex.EventManager.RegisterEvent<bool>("PromotionDaily.StateChanged", OnStateChanged);
	}

	private void OnDestroy()
	{
		QuabeRex.EventManager.UnregisterEvent<bool>("PromotionDaily.StateChanged", OnStateChanged);
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			OnStateChanged(PromotionDaily.Instance.IsOpen);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (state == State.Hide)
		{
			return;
		}
		// A _leftTime at or below zero means the remaining time is re-read from the promotion, and
		// the button hides if nothing is left. Otherwise it counts down locally in unscaled time:
		// 10.3 minus a 0.5 s frame gives 9.8, shown as 10.
		int leftTime = -1;
		if (_leftTime <= 0f)
		{
			leftTime = PromotionDaily.Instance.GetCurrentGiftLeftTime();
			if (leftTime <= 0)
			{
				Hide();
				return;
			}
			_leftTime = leftTime;
		}
		else
		{
			_leftTime -= Time.unscaledDeltaTime;
			leftTime = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
		}
		// The label is reformatted only when the whole-second value changes.
		if (leftTime != _lastLeftTime)
		{
			_lastLeftTime = leftTime;
			text_time.text = UserInfo.FormatUnlimitedTime(leftTime);
		}
	}

	public override void OnClick()
	{
		base.OnClick();
		OnStateChanged(PromotionDaily.Instance.IsOpen);
		if (state != State.Hide)
		{
			DiamondPayItem currentGift = PromotionDaily.Instance.CurrentGift;
			PopupPanelManager.Current.ShowSaleGiftBoxUI(currentGift, "ClickBtn", false);
		}
	}

	/// <summary>
	/// Hidden buttons sort after visible ones. Among visible buttons, the lower promotion order
	/// comes first; equal orders return 1, and a type without an order (-1) sorts after this one.
	/// </summary>
	public override int CompareTo(MapButtonEntry comparePart)
	{
		if (comparePart == null)
		{
			return -1;
		}
		if (this == comparePart || (state == State.Hide && comparePart.state == State.Hide))
		{
			return 0;
		}
		if (state == State.Hide)
		{
			return 1;
		}
		if (comparePart.state == State.Hide)
		{
			return -1;
		}
		int promotionOrder = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrder(PromotionDaily.Instance);
		int promotionOrderByMapButtonType = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
		if (promotionOrderByMapButtonType != -1)
		{
			if (!(promotionOrder < promotionOrderByMapButtonType))
			{
				return 1;
			}
			return -1;
		}
		return -1;
	}

	private void OnStateChanged(bool isOpen)
	{
		if (isOpen && PromotionDaily.Instance.CanShow)
		{
			// Resetting to -1 makes the next Update re-read the remaining time from the promotion.
			_leftTime = -1f;
			Show();
		}
		else
		{
			Hide();
		}
	}
}
