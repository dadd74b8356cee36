/*
 * Map button for the Halloween promotion. It shows or hides itself from PromotionHalloween.CanShow
 * on Awake, on the promotion's state-change event, when the app resumes and on click. Update shows
 * a countdown: it reads the remaining seconds from the promotion whenever the local value has run
 * out, and between reads it subtracts unscaled frame time. A click opens the pre-open box or the
 * gift box, depending on the promotion's phase.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

public class HalloweenGiftEntry : MapButtonEntry
{
	private Text _textTime;

	/// <summary>
	/// A value of -1 or below means the time must be read again from the promotion. OnStateChanged
	/// resets it so each show starts from fresh data.
	/// </summary>
	private float _leftTime = -1;
	private int _lastLeftTime = -1;

	protected override void Awake()
	{
		base.Awake();
		OnStateChanged();
		EventManager.RegisterEvent(PromotionHalloween.EVENT_STATE_CHANGED, OnStateChanged);
	}

	private void OnDestroy()
	{
		EventManager.UnregisterEvent(PromotionHalloween.EVENT_STATE_CHANGED, OnStateChanged);
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			OnStateChanged();
		}
	}

	protected override void Update()
	{
		base.Update();

		if (state == State.Hide) { return; }

		int leftTime = -1;
		// For example, a read of 3600 is stored, and after 0.3 s _leftTime is 3599.7, which
		// displays as 3600. Once it reaches 0, the next frame reads again, and the button hides if
		// the promotion reports no time left.
		if (_leftTime <= 0)
		{
			if (PromotionHalloween.Instance.IsPreOpen)
			{
				leftTime = PromotionHalloween.Instance.GetPreOpenLeftTime();
			}
			else
			{
				leftTime = PromotionHalloween.Instance.GetCurrentGiftLeftTime();
			}

			if (leftTime <= 0)
			{
				Hide(false);
				return;
			}
			_leftTime = leftTime;
		}
		else
		{
			_leftTime -= Time.unscaledDeltaTime;
			leftTime = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
		}

		// The text is rebuilt only when the whole-second value changes.
		if (leftTime != _lastLeftTime)
		{
			_lastLeftTime = leftTime;
			_textTime.text = UserInfo.FormatUnlimitedTime(leftTime);
		}
	}

	public override void OnClick()
	{
		base.OnClick();

		// State is refreshed first so an expired offer hides the button instead of opening a box.
		OnStateChanged();
		if (state != State.Hide)
		{
			DiamondPayItem payItem = null;
			if (PromotionHalloween.Instance.IsPreOpen)
			{
				payItem = PromotionHalloween.Instance.FirstGift;
				PopupPanelManager.Current.ShowHalloweenGiftPreOpenBox(payItem, "ClickBtn");
			}
			else
			{
				payItem = PromotionHalloween.Instance.CurrentGift;
				PopupPanelManager.Current.ShowHalloweenGiftBox(payItem, "ClickBtn");
			}
		}
	}

	public override int CompareTo(MapButtonEntry comparePart)
	{
		if (comparePart == null) { return -1; }

		// Hidden entries sort after visible ones. While pre-open, this entry sorts after any
		// visible entry. Otherwise the promotion order decides, and entries whose type has no
		// order (-1) sort after this one.
		if (this == comparePart || (state == State.Hide && comparePart.state == State.Hide)) { return 0; }
		if (state == State.Hide) { return 1; }
		if (comparePart.state == State.Hide) { return -1; }

		if (PromotionHalloween.Instance.IsPreOpen) { return 1; }

		int thisOrder = Singleton<PromotionManager>.Instance.GetPromotionOrder(PromotionHalloween.Instance);
		int compareOrder = Singleton<PromotionManager>.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
		if (compareOrder != -1) { return (thisOrder < compareOrder) ? -1 : 1; }

		return -1;
	}

	private void OnStateChanged()
	{
		if (PromotionHalloween.Instance.CanShow)
		{
			_leftTime = -1;
			Show();
			UpdateIcon();
		}
		else
		{
			Hide(false);
		}
	}

	private void UpdateIcon()
	{
		// The prefab is created only once. Afterwards _textTime is set, and later calls do
		// nothing.
		if (_textTime == null)
		{
			Transform content = GetContent();
			if (content.childCount > 0)
			{
				TransformUtil.RemoveAllChildren(content);
			}
			Transform newObj = GameObject.Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>("Assets/Art/AbResources/Activity/BlackCatSale/BlackCatSaleEntry.prefab"));
			newObj.SetParent(content, false);
			_textTime = newObj.Find("Text").GetComponent<Text>();
		}
	}
}
