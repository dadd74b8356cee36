/*
 * Shows the pre-open popup for the New Year sale with a countdown to its start. The popup closes
 * when the confirm button is pressed, when the countdown reaches zero, or when a state-changed
 * event finds the activity at TimeUp. Awake wires the button and the event. Showing and hiding
 * each send a tracking call for the IAP item resolved from the panel data.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class NewYearGiftPreOpenBox : PopupPanel
{
	private IAPItem _iapItem = null;

	[SerializeField]
	private Button _confirmButton;
	[SerializeField]
	private Text _textTimeLeft;

	private int _lastTimeLeft = -1;

	protected override void Awake()
	{
		base.Awake();

		_confirmButton.onClick.AddListener(Close);
		
		// If the second description line exists, it gets the promotion's unlock level as its
		// argument; a missing child or component is skipped.
		Transform descLine2Trans = transform.Find("Content/Text/DesText");
		if (descLine2Trans != null)
		{
			UITextLanguage descLine2 = descLine2Trans.GetComponent<UITextLanguage>();
			if (descLine2 != null)
			{
				descLine2.arg = PromotionNewYear.Instance.OpenLevel.ToString();
			}
		}

		// Close removes this subscription.
		EventManager.RegisterEvent(PromotionNewYear.EVENT_STATE_CHANGED, OnStateChanged);
	}
	
	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		
		// The panel data must be a DiamondPayItem. The IAP item found by its key is kept for the
		// tracking call made at hide time.
		DiamondPayItem payItem = _popupPanelAnimInfo.data as DiamondPayItem;
		_iapItem = IAPConfig.Current.GetIAPItemByKey(payItem.iapKey);

		Tracker.Instance.Track("giftBoxPre", "0", _iapItem.iapKey, _iapItem.iapID);
	}
	
	protected override void OnHideEffectStart()
	{
		base.OnHideEffectStart();

		Tracker.Instance.Track("giftBoxPre", "1", _iapItem.iapKey, _iapItem.iapID);
	}

	private void Update()
	{
		// The label is rewritten only when the whole-second value changes. A value of 0 or -1 (not
		// pre-open) closes the panel.
		int leftSeconds = PromotionNewYear.Instance.GetPreOpenLeftTime();
		if (leftSeconds > 0)
		{
			if (_lastTimeLeft != leftSeconds)
			{
				_textTimeLeft.text = UserInfo.FormatUnlimitedTime (Mathf.Max (0, leftSeconds));
				_lastTimeLeft = leftSeconds;
			}
		}
		else
		{
			Close();
		}
	}

	public void Close()
	{
		PopupPanelManager.Current.HideNewYearPreOpenGiftBox(this, PopupPanelCloseType.Close);
		EventManager.UnregisterEvent(PromotionNewYear.EVENT_STATE_CHANGED, OnStateChanged);
	}

	private void OnStateChanged()
	{
		ActivityPeriod status = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_NewYear_Sale);
		if (status == ActivityPeriod.TimeUp)
		{
			Close();
		}
	}
}
