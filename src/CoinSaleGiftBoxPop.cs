/*
 * Sale popup for one pay item. On show it resets the loading state, and UpdateView looks up the
 * IAP item by iapId to fill both price labels, the original price, the discount text, the matching
 * gold box and one label per award type. Purchase starts a store transaction with this popup as
 * the listener. OnPurchaseStarted and OnPurchaseFinished toggle Purchasing and swap ButtonContent
 * for the spinning LoadingImage, and the finished callback shows the result prompt and closes.
 * While Purchasing is set, Close and Purchase do nothing.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;

public class CoinSaleGiftBoxPop : PopupPanel, MTPurchaseManagerPurchaseListener
{
	public Text Price1;

	public Text Price2;

	public Text OriginalPrice;

	public UITextLanguage PriceOff;

	public Text UnlimiLife;

	public Image UnlimiLifeImage;

	public GameObject[] GoldBoxes;

	public Text Gold;

	public GameObject ItemGameObject;

	public Image ItemIcon;

	public Text ItemText;

	private DiamondPayItem payItem;

	private IAPItem iapItem;

	public GameObject LoadingImage;

	public GameObject ButtonContent;

	private bool Purchasing;

	public float Speed;

	public string sourse;

	public UITextLanguage Title;

	/// <summary>
	/// PromotionDaily calls this check before starting a gift: the store must report a non-empty
	/// price string for the item.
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
		payItem = (_popupPanelAnimInfo.data as DiamondPayItem);
		sourse = _popupPanelAnimInfo.trackV4;
		LoadingImage.gameObject.SetActive(value: false);
		ButtonContent.SetActive(value: true);
		Purchasing = false;
		UpdateView();
		// Tracks the show only when UpdateView found an IAP item.
		if (iapItem != null)
		{
			Tracker.Instance.Track("giftBox", "BoxShow", sourse, iapItem.iapKey, iapItem.iapID);
		}
	}

	private void Update()
	{
		if (LoadingImage.activeSelf)
		{
			Vector3 localEulerAngles = LoadingImage.transform.localEulerAngles;
			localEulerAngles.z += Time.deltaTime * Speed;
			LoadingImage.transform.localEulerAngles = localEulerAngles;
		}
	}

	private void UpdateView()
	{
		// Title's key tail is set before the null check, so the title still updates when no IAP
		// item matches. Every other label keeps its previous text in that case.
		iapItem = IAPConfig.Current.GetIAPItemByID(payItem.iapId);
		Title.langKeyTail = payItem.iapKey;
		if (iapItem == null)
		{
			return;
		}
		string iapID = iapItem.iapID;
		string priceString = MTPurchaseManager.Instance.PriceStringOfItem(iapID);
		Price1.text = priceString;
		Price2.text = priceString;
		string originalPriceString = payItem.GetOriginalPriceString();
		// Falls back to the live price when the pay item has no original price string, so both
		// labels then show the same value.
		originalPriceString = (string.IsNullOrEmpty(originalPriceString) ? priceString : originalPriceString);
		OriginalPrice.text = originalPriceString;
		PriceOff.arg = payItem.GetOffStr();
		// Only the gold box whose GameObject name equals payItem.icon stays active. If no name
		// matches, every box is hidden.
		for (int i = 0; i < GoldBoxes.Length; i++)
		{
			GoldBoxes[i].SetActive(GoldBoxes[i].name == payItem.icon);
		}
		List<SystemAwardItem> awardItems = iapItem.awardItems;
		// The item slot starts hidden and is shown only by an award that is neither diamonds nor
		// unlimited energy. With several awards of one kind, the last one in the list wins its
		// label.
		ItemGameObject.SetActive(value: false);
		for (int j = 0; j < awardItems.Count; j++)
		{
			SystemAwardItem systemAwardItem = awardItems[j];
			if (systemAwardItem.type == SysteItemType.Diamond)
			{
				Gold.text = systemAwardItem.numToString();
				Gold.resizeTextForBestFit = true;
			}
			else if (systemAwardItem.type == SysteItemType.UnlimitEnergy)
			{
				UnlimiLifeImage.sprite = AssetUtility.CreateSystemItem(SysteItemType.UnlimitEnergy);
				UnlimiLifeImage.SetNativeSize();
				UnlimiLife.text = systemAwardItem.numToString();
				UnlimiLife.resizeTextForBestFit = true;
			}
			else
			{
				ItemGameObject.SetActive(value: true);
				ItemIcon.sprite = AssetUtility.CreateSystemItem(systemAwardItem.type, systemAwardItem.subType);
				ItemIcon.SetNativeSize();
				ItemText.text = systemAwardItem.numToString();
				ItemText.resizeTextForBestFit = true;
			}
		}
	}

	public void Close()
	{
		if (!Purchasing)
		{
			PopupPanelManager.Current.HideSaleGiftBoxUI(this, PopupPanelCloseType.Close);
		}
	}

	public void Purchase()
	{
		// Also ignored while the show or hide animation runs, and when UpdateView found no IAP
		// item.
		if (!Purchasing && !IsShowingOrHiding())
		{
			if (iapItem != null)
			{
				Tracker.Instance.Track("giftBox", "GiftBuy", sourse, iapItem.iapKey, iapItem.iapID);
				MTPurchaseManager.Instance.PurchaseItem(iapItem.iapID, PaySourceVia.GiftBox.ToString(), this, MTPurchaseResult.None);
			}
		}
	}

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
		if (key == iapItem.iapID)
		{
			Purchasing = true;
			LoadingImage.gameObject.SetActive(value: true);
			ButtonContent.gameObject.SetActive(value: false);
		}
	}

	public void OnPurchaseFinished(string key, MTPurchaseResult result)
	{
		if (key == iapItem.iapID)
		{
			Purchasing = false;
			LoadingImage.gameObject.SetActive(value: false);
			ButtonContent.gameObject.SetActive(value: true);
			PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, iapItem));
			Close();
		}
	}
}
