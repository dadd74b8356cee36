/*
 * Shows the Halloween paid offer popup, with the same flow as the duck gift box. On show, it reads
 * the DiamondPayItem from the popup data, finds its IAPItem, writes the store price, original
 * price and rewards into fixed text fields, and sends a show event to tracking. Purchase hands off
 * to the purchase manager with this panel as the listener. The started and finished callbacks,
 * matched on iapID, toggle the loading spinner and lock Close while buying, then show the result
 * prompt and close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Purchase;

//万圣节的大额付费弹窗
public class HalloweenGiftBox : PopupPanel, MTPurchaseManagerPurchaseListener
{
	[SerializeField] private Transform _awardsView;
	[SerializeField] private GameObject _purchaseButton;
	[SerializeField] private GameObject _loadingImage;
	[SerializeField] private float _loadingAngleSpeed;
    [SerializeField] private Text _textPrice;
    [SerializeField] private Text _textOriginalPrice;

	private DiamondPayItem _payItem;
	private IAPItem _iapItem;
	private string _source;

	private bool _purchasing;

	/// <summary>
	/// Unlike the duck box, this also requires a non-empty original price, because UpdateView
	/// writes it with no fallback.
	/// </summary>
	public static bool PriceAvailable(DiamondPayItem payItem)
	{
		if (MTPurchaseManager.Instance == null || payItem == null) { return false; }

		string priceString = MTPurchaseManager.Instance.PriceStringOfItem(payItem.iapId);
		if (string.IsNullOrEmpty(priceString)) { return false; }

		string oriPriceString = payItem.GetOriginalPriceString();
		if (string.IsNullOrEmpty(oriPriceString)) { return false; }

		return true;
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();

		_payItem = _popupPanelAnimInfo.data as DiamondPayItem;
		_source = _popupPanelAnimInfo.trackV4;
		_iapItem = IAPConfig.Current.GetIAPItemByKey(_payItem.iapKey);
		_purchasing = false;
		UpdateView();

		Tracker.Instance.Track("giftBox"
			, "BoxShow"
			, _source
			, _iapItem.iapKey
			, _iapItem.iapID
		);
	}

	void UpdateView()
	{
		string priceString = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);
		_textPrice.text = priceString;

		_textOriginalPrice.text = _payItem.GetOriginalPriceString();

		// Diamond awards go to CoinText. Other awards go to Award1Text, Award2Text and so on, in
		// list order. For example, [A, Diamond, B] sets Award1Text, CoinText, Award2Text.
		Text goldText = _awardsView.Find("CoinText").GetComponent<Text>();
		List<SystemAwardItem> awardItems = _iapItem.awardItems;
		int propIndex = 0;
		for (int i = 0; i < awardItems.Count; i++)
		{
			SystemAwardItem awardData = awardItems[i];
			if (awardData.type == SysteItemType.Diamond)
			{
				goldText.text = awardData.numToString();
			}
			else
			{
                ++propIndex;
                Text num = _awardsView.Find("Award" + propIndex + "Text").GetComponent<Text>();
				num.text = awardData.numToString();
			}
		}

		_loadingImage.gameObject.SetActive(false);
		_purchaseButton.SetActive(true);
		Text btnText = _purchaseButton.transform.Find("Text").GetComponent<Text>();
		btnText.text = priceString;
	}

	private void Update()
	{
		if (_loadingImage.activeSelf)
		{
			Vector3 eulerAngles = _loadingImage.transform.localEulerAngles;
			// The spinner turns by _loadingAngleSpeed degrees per second while it is active.
			eulerAngles.z += Time.deltaTime * _loadingAngleSpeed;
			_loadingImage.transform.localEulerAngles = eulerAngles;
		}
	}

	public void Close()
	{
		// Has no effect while _purchasing is set.
		if (_purchasing) { return; }
		PopupPanelManager.Current.HideHalloweenGiftBox(this, PopupPanelCloseType.Close);
	}

	public void Purchase()
	{
		if (_purchasing) { return; }
		Tracker.Instance.Track("giftBox"
			, "GiftBuy"
			, _source
            , _iapItem.iapKey
            , _iapItem.iapID
        );
		MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.GiftBox.ToString(), this);
	}

	public override bool CanEscape()
	{
		// Escape counts as handled even when a running purchase keeps the panel open.
		if (!base.CanEscape()) { return false; }
		Close();
		return true;
	}

	public void OnPurchaseStarted(string key)
	{
		if (key == _iapItem.iapID)
		{
			_purchasing = true;
			_loadingImage.gameObject.SetActive(true);
			_purchaseButton.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// The flag is cleared before Close so the panel can hide after showing the prompt.
	/// </summary>
	public void OnPurchaseFinished(string key, MTPurchaseResult result)
	{
		if (key == _iapItem.iapID)
		{
			_purchasing = false;
			_loadingImage.gameObject.SetActive(false);
			_purchaseButton.gameObject.SetActive(true);
			PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem, null, null));
			Close();
		}
	}
}
