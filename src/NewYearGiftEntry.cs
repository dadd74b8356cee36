using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Map button for the New Year offer. It shows a countdown and hides itself when no time is left.
/// </summary>
public class NewYearGiftEntry : MapButtonEntry 
{
	private Text _textTime;

	private float _leftTime = -1f;
	private int _lastLeftTime = -1;

	protected override void Awake()
	{
		base.Awake();

		// The state is synced once before listening, so a button created mid-event starts in the
		// right state.
		OnStateChanged();

		EventManager.RegisterEvent(PromotionNewYear.EVENT_STATE_CHANGED, OnStateChanged);
	}

	private void OnDestroy()
	{
		EventManager.UnregisterEvent(PromotionNewYear.EVENT_STATE_CHANGED, OnStateChanged);
	}
	
	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			// The local countdown is stale after a pause. OnStateChanged resets _leftTime so the
			// next Update reads the time again.
			OnStateChanged();
		}
	}

	protected override void Update()
	{
		base.Update();

		if (state == State.Hide)
		{
			return;
		}
		
		int leftSeconds = -1;
		// A countdown at zero or below forces a new read from the promotion. Between reads it
		// counts down by unscaled time, so time scale does not freeze it; e.g. 2.3 s left shows as
		// 3.
		if (_leftTime <= 0f)
		{
			// NOTE:
			// It is better to do the updation of promotion status at PROMOTION_CLASS.CheckToAutoPopup/CheckToOpen
			if (PromotionNewYear.Instance.IsPreOpen)
			{
				leftSeconds = PromotionNewYear.Instance.GetPreOpenLeftTime();
			}
			else
			{
				leftSeconds = PromotionNewYear.Instance.GetCurrentGiftLeftTime();
			}
			
			// -1 from either getter, or zero, hides the button.
			if (leftSeconds <= 0)
			{
				Hide();
				return;
			}
			_leftTime = leftSeconds;
		}
		else
		{
			_leftTime -= Time.unscaledDeltaTime;
			leftSeconds = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
		}
		
		// The text is rebuilt only when the whole-second value changes.
		if (leftSeconds != _lastLeftTime)
		{
			_lastLeftTime = leftSeconds;
			_textTime.text = UserInfo.FormatUnlimitedTime(leftSeconds);
		}
	}

    public override void OnClick()
	{
		base.OnClick();

		OnStateChanged();

		if (state != State.Hide)
		{
			DiamondPayItem payItem = null;
			// Check for IsPreOpen first, CanShow/IsOpen included
			if (PromotionNewYear.Instance.IsPreOpen)
			{
				payItem = PromotionNewYear.Instance.Gift;
				PopupPanelManager.Current.ShowNewYearPreOpenGiftBox(payItem, "ClickBtn");
			}
			else
			{
				payItem = PromotionNewYear.Instance.Gift;
				// Add for Analyzing
				PopupPanelManager.Current.ShowNewYearGiftBox(payItem, "ClickBtn", false);
			}
		}
	}

	public override int CompareTo(MapButtonEntry comparePart)
	{
		// The comparePart is null
		if (comparePart == null)
		{
			return -1;
		}
		// Self or both are hide
		if ((this == comparePart) || (state == State.Hide && comparePart.state == State.Hide))
		{
			return 0;
		}
		// self is invisible while the comparePart is visible, then plus 1
		if (state == State.Hide)
		{
			return 1;
		}
		// self is visible while the comparePart is invisible, then minus 1
		if (comparePart.state == State.Hide)
		{
			return -1;
		}

		// When both are visible, FindDucksGiftEntry always sorts after this button.
		if (comparePart is FindDucksGiftEntry)
		{
			return -1;
		}
		
		// NewYear's pre-open goes after the others
		if (PromotionNewYear.Instance.IsPreOpen)
		{
			// While in pre-open, this button sorts after every other visible button.
			return 1;
		}
		
		// Both are visible, then compare the priority
		int priority1 = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrder(PromotionNewYear.Instance);
		int priority2 = QuabeRex.Singleton<PromotionManager>.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
		// -1 means the other type has no promotion order, so this button goes first. Equal orders
		// return 1.
		if (priority2 != -1)
		{
			return (priority1 < priority2) ? -1 : 1;
		}
		else
		{
			return -1;
		}
	}

	//-----------------------Utilities-----------------------

	/// <summary>
	/// Adapt to PromotionManager
	/// </summary>
	private void OnStateChanged()
	{
		if (PromotionNewYear.Instance.CanShow)
		{
			// -1 makes Update read the remaining time again on its next frame.
			_leftTime = -1;
			Show();

			UpdateIcon();
		}
		else
		{
			Hide();
		}
	}
	
	/// <summary>
	/// Update promotion icon
	/// </summary>
	private void UpdateIcon()
	{
		// The icon prefab is built only once; a null _textTime marks it as not built yet, and old
		// children of the content are removed first.
		if (_textTime == null)
		{
			Transform content = GetContent();
			if (content.childCount > 0)
			{
				content.RemoveAllChildren();
			}

			Transform iconTransform = Instantiate(QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Transform>("Assets/Art/AbResources/Activity/NewYearSale/NewYearSaleEntry.prefab", null));
			iconTransform.SetParent(content, false);

			_textTime = iconTransform.Find("Text").GetComponent<Text>();
		}
	}
}
