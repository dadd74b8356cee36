/*
 * Shows a coin-sale gift offer popup. When shown, it reads the pay item from the panel's animation
 * data and resolves its IAP config entry. It then fills the price labels, the diamond count and
 * one slot for each other award. Purchase passes the IAP id to the purchase manager with this
 * panel as the listener. The started and finished callbacks then toggle Purchasing, which blocks
 * Close, escape and repeat purchases while a spinner replaces the buttons. When the purchase for
 * this item finishes, a result prompt opens and the panel closes.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Purchase;

public class CoinSaleFeatureGiftBoxPop : PopupPanel, MTPurchaseManagerPurchaseListener
{
    public Text Price1;
    public Text Price2;
    public Text OriginalPrice;

    public UITextLanguage PriceOff;

    public Text Gold;

    public Transform[] Items;

    public GameObject LoadingImage;

    public float Speed;

    public GameObject ButtonContent;
    public string sourse;

    DiamondPayItem payItem;
    IAPItem iapItem;
    bool Purchasing;

    /// <summary>
    /// A static check that can run before the popup opens. It returns false when there is no
    /// purchase manager, no pay item, or no price string (null or empty) for the item's iapId.
    /// </summary>
    public static bool PriceAvailable(DiamondPayItem payItem)
    {
        if (MTPurchaseManager.Instance == null || payItem == null)
        {
            return false;
        }
        string priceString = MTPurchaseManager.Instance.PriceStringOfItem(payItem.iapId);
        if (string.IsNullOrEmpty(priceString))
        {
            return false;
        }
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        payItem = _popupPanelAnimInfo.data as DiamondPayItem;
        sourse = _popupPanelAnimInfo.trackV4;
        // Resets the view state on every show, so a reused panel starts with the buttons visible
        // and no purchase in progress.
        LoadingImage.gameObject.SetActive(false);
        ButtonContent.SetActive(true);
        Purchasing = false;
        UpdateView();
        // Tracks the show only when UpdateView found an IAP item; it returns early with iapItem
        // null if the key is not in the IAP config.
        if (iapItem != null)
        {
            Tracker.Instance.Track("giftBox", new string[] { "BoxShow", sourse, iapItem.iapKey, iapItem.iapID });
        }
    }

    /// <summary>
    /// Rotates the loading image about z by Speed degrees per second while it is active. For
    /// example, Speed 180 gives half a turn each second.
    /// </summary>
    void Update()
    {
        if (LoadingImage.activeSelf)
        {
            Vector3 euler = LoadingImage.transform.localEulerAngles;
            euler.z += Time.deltaTime * Speed;
            LoadingImage.transform.localEulerAngles = euler;
        }
    }

    void UpdateView()
    {

        iapItem = IAPConfig.Current.GetIAPItemByKey(payItem.iapKey);
        if (iapItem == null)
        {
            return;
        }
        string id = iapItem.iapID;
        string priceString = MTPurchaseManager.Instance.PriceStringOfItem(id);
        Price1.text = priceString;
        Price2.text = priceString;
        string originalPriceString = payItem.GetOriginalPriceString();
        // With no original price, the sale price is used, so both labels then show the same text.
        originalPriceString = string.IsNullOrEmpty(originalPriceString) ? priceString : originalPriceString;
        OriginalPrice.text = originalPriceString;
        PriceOff.arg = payItem.GetOffStr();
        int j = 0;

        // Diamond awards fill the Gold label and take no slot. Every other award takes the next
        // Items slot in order, so Items needs at least as many entries as there are non-diamond
        // awards. For example, awards [Diamond, A, B] with 4 slots put A in slot 0 and B in slot
        // 1, and slots 2 and 3 are hidden below.
        var awards = iapItem.awardItems;
        for (int i = 0; i < awards.Count; ++i)
        {
            var award = awards[i];

            if (award.type == SysteItemType.Diamond)
            {
                Gold.text = award.numToString();
                Gold.resizeTextForBestFit = true;
                continue;
            }

            var item = Items[j];

            item.gameObject.SetActive(true);

            var icon = item.Find("PropIcon").GetComponent<Image>();
            icon.sprite = AssetUtility.CreateSystemItem(award.type, award.subType);
            icon.SetNativeSize();


            var text = item.Find("Text").GetComponent<Text>();
            text.text = award.numToString();
            text.resizeTextForBestFit = true;

            ++j;
        }

        // Hides slots left active by an earlier show that had more awards.
        while (j < Items.Length)
        {
            Items[j].gameObject.SetActive(false);
            ++j;
        }
    }

    /// <summary>
    /// Does nothing while a purchase is in progress. The panel closes itself in OnPurchaseFinished
    /// instead.
    /// </summary>
    public void Close()
    {
        if (Purchasing == true)
        {
            return;
        }
        PopupPanelManager.Current.HideSaleFeatureGiftBoxUI(this, PopupPanelCloseType.Close);
    }

    public void Purchase()
    {
        if (Purchasing == true)
        {
            return;
        }
        if (this.iapItem != null)
        {
            Tracker.Instance.Track("giftBox", new string[] { "GiftBuy", sourse, iapItem.iapKey, iapItem.iapID });
            MTPurchaseManager.Instance.PurchaseItem(this.iapItem.iapID, PaySourceVia.GiftBox.ToString(), this);
        }

    }

    /// <summary>
    /// Escape goes through Close, so during a purchase this returns true even though the panel
    /// stays open.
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

    /// <summary>
    /// The purchase manager reports by IAP id. Only ids that match this panel's item change its
    /// state.
    /// </summary>
    public void OnPurchaseStarted(string key)
    {
        if (key == this.iapItem.iapID)
        {
            Purchasing = true;
            LoadingImage.gameObject.SetActive(true);
            ButtonContent.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        if (key == this.iapItem.iapID)
        {
            Purchasing = false;
            LoadingImage.gameObject.SetActive(false);
            ButtonContent.gameObject.SetActive(true);
            // The prompt opens before Close. Close goes through here because Purchasing was
            // cleared just above.
            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, this.iapItem));
            Close();
        }
    }
}
