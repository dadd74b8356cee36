/*
 * Shows a paid offer popup. OnShowEffectStart reads a DiamondPayItem from the popup data, looks up
 * its IAPItem by iapKey, fills prices and rewards into one of two views, and sends a show event to
 * tracking. Purchase starts a store purchase with this panel as the listener. OnPurchaseStarted
 * and OnPurchaseFinished act only when the key matches this item's iapID. They switch between the
 * spinning loading image and the buy button, and _purchasing blocks closing until the result
 * prompt is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Purchase;

//免费寻鸭的大额付费弹窗
public class FindDucksGiftBox : PopupPanel, MTPurchaseManagerPurchaseListener
{
	[SerializeField] private GameObject _babyView;
	[SerializeField] private GameObject _mamaView;
	[SerializeField] private GameObject _purchaseButton;
	[SerializeField] private GameObject _loadingImage;
	[SerializeField] private float _loadingAngleSpeed;

	private DiamondPayItem _payItem;
	private IAPItem _iapItem;
	private string _source;

	private bool _purchasing;

	/// <summary>
	/// Returns true only when the purchase manager exists, the item is non-null and the store
	/// reports a non-empty price string for its iapId.
	/// </summary>
	public static bool PriceAvailable(DiamondPayItem payItem)
	{
		if (MTPurchaseManager.Instance == null || payItem == null) { return false; }
		string priceString = MTPurchaseManager.Instance.PriceStringOfItem(payItem.iapId);
		if (string.IsNullOrEmpty(priceString)) { return false; }
		return true;
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();

		_payItem = _popupPanelAnimInfo.data as DiamondPayItem;
		_source = _popupPanelAnimInfo.trackV4;
		// The IAPItem found through iapKey supplies the iapID used for prices, purchase, tracking
		// and listener matching.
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
		GameObject viewObject = null;
		// Icon "duck2" selects the mama view, and any other icon selects the baby view. All child
		// lookups below are relative to the chosen view, so both views need the same child names.
		if (_payItem.icon == "duck2")
		{
			_babyView.SetActive(false);
			_mamaView.SetActive(true);
			viewObject = _mamaView;
		}
		else
		{
			_babyView.SetActive(true);
			_mamaView.SetActive(false);
			viewObject = _babyView;
		}
		Text currPriceText = viewObject.transform.Find("CurrentPrice").GetComponent<Text>();
		string priceString = MTPurchaseManager.Instance.PriceStringOfItem(this._iapItem.iapID);
		
		currPriceText.text = priceString;
		Text oriPriceText = viewObject.transform.Find("OriginalPrice").GetComponent<Text>();
		string oriPriceString = _payItem.GetOriginalPriceString();
		// If the pay item has no original price, the store price is used, so both texts show the
		// same value.
		oriPriceString = string.IsNullOrEmpty(oriPriceString) ? priceString : oriPriceString;
		oriPriceText.text = oriPriceString;

		Text goldText = viewObject.transform.Find("GoldInfo/Num").GetComponent<Text>();
		List<SystemAwardItem> awardItems = _iapItem.awardItems;
		// Diamond awards set the gold count, and a later diamond entry overwrites an earlier one.
		// Every other award fills the next PropItemN slot, counting from 1. For example, awards
		// [Diamond, A, B] fill GoldInfo/Num, PropItem1 and PropItem2.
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
				Image icon = viewObject.transform.Find("PropItem" + propIndex + "/Icon").GetComponent<Image>();
				icon.sprite = AssetUtility.CreateSystemItem(awardData.type, awardData.subType);
				icon.SetNativeSize();
				Text num = viewObject.transform.Find("PropItem" + propIndex + "/Num").GetComponent<Text>();
				num.text = awardData.numToString();
			}
		}

		_loadingImage.gameObject.SetActive(false);
		_purchaseButton.SetActive(true);
		Text btnText = _purchaseButton.transform.Find("Content/Text").GetComponent<Text>();
		btnText.text = priceString;
	}

	private void Update()
	{
		if (_loadingImage.activeSelf)
		{
			Vector3 eulerAngles = _loadingImage.transform.localEulerAngles;
			// The rotation grows by _loadingAngleSpeed degrees per second of frame time. For
			// example, a speed of 360 gives one turn per second.
			eulerAngles.z += Time.deltaTime * _loadingAngleSpeed;
			_loadingImage.transform.localEulerAngles = eulerAngles;
		}
	}

	public void Close()
	{
		// Closing is ignored while a purchase is running, so the panel stays until
		// OnPurchaseFinished.
		if (_purchasing) { return; }
		PopupPanelManager.Current.HideFindDucksGiftBox(this, PopupPanelCloseType.Close);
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
		if (!base.CanEscape()) { return false; }
		// Escape is reported as handled even when Close returns early during a purchase.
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
	public void OnPurchaseFinished(string key, MTPurchaseResult result)
	{
		if (key == _iapItem.iapID)
		{
			_purchasing = false;
			_loadingImage.gameObject.SetActive(false);
			_purchaseButton.gameObject.SetActive(true);
			// _purchasing was cleared above, so the following Close is not blocked.
			PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem, null, null));
			Close();
		}
	}
}
