/*
 * Popup that offers one pay item for purchase. OnShowEffectStart reads the item and tracking
 * source from the popup's anim info, resolves the IAP item by key and shows its store price.
 * Purchase hands that item to MTPurchaseManager with this popup as the listener, and the start and
 * finish callbacks swap the button for a spinning loading image. The _purchasing flag, set by
 * OnPurchaseStarted and cleared by OnPurchaseFinished, blocks both Close and a second Purchase
 * while a transaction is in flight.
 */
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;

public class AmazonGiftBox : PopupPanel, MTPurchaseManagerPurchaseListener
{
	[SerializeField]
	private GameObject _purchaseButton;

	[SerializeField]
	private GameObject _loadingImage;

	[SerializeField]
	private float _loadingAngleSpeed;

	[SerializeField]
	private Text _textPrice;

	private DiamondPayItem _payItem;

	private IAPItem _iapItem;

	private string _source;

	private bool _purchasing;

	/// <summary>
	/// True only when the purchase manager exists, the item is non-null and the store returns a
	/// non-empty price string for the item's iapId.
	/// </summary>
	public static bool PriceAvailable(DiamondPayItem payItem)
	{
		if (MTPurchaseManager.Instance == null || payItem == null)
		{
			return false;
		}
		string text = MTPurchaseManager.Instance.PriceStringOfItem(payItem.iapId);
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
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
		Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapID);
	}

	private void UpdateView()
	{
		_textPrice.text = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);
		_loadingImage.gameObject.SetActive(false);
		_purchaseButton.SetActive(true);
	}

	/// <summary>
	/// Spins the loading image around z at _loadingAngleSpeed degrees per second; at 360, a
	/// half-second frame adds 180 degrees.
	/// </summary>
	private void Update()
	{
		if (_loadingImage.activeSelf)
		{
			Vector3 localEulerAngles = _loadingImage.transform.localEulerAngles;
			localEulerAngles.z += Time.deltaTime * _loadingAngleSpeed;
			_loadingImage.transform.localEulerAngles = localEulerAngles;
		}
	}

	public void Close()
	{
		if (!_purchasing)
		{
			PopupPanelManager.Current.HideAmazonGiftBox(this, PopupPanelCloseType.Close);
		}
	}

	public void Purchase()
	{
		if (!_purchasing)
		{
			Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapID);
			MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.GiftBox.ToString(), this, MTPurchaseResult.None);
		}
	}

	/// <summary>
	/// Escape counts as handled even when Close declines because a purchase is in flight.
	/// </summary>
	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}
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
		// Callbacks for other item ids are ignored. _purchasing is cleared before Close, because
		// Close would otherwise refuse to hide the popup.
		if (key == _iapItem.iapID)
		{
			_purchasing = false;
			_loadingImage.gameObject.SetActive(false);
			_purchaseButton.gameObject.SetActive(true);
			PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));
			Close();
		}
	}
}
