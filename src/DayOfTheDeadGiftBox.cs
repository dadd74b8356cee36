/*
 * Shows the Day of the Dead gift offer popup. When shown, it resolves the IAP item from the pay
 * item's key and puts the store price on the price label and the buy button. It also writes the
 * original price as given and the diamond amount into the coin text, and hides the time info node.
 * Purchase starts a store purchase with this panel as the listener. The started and finished
 * callbacks for its IAP id flip _purchasing, which blocks Close, escape and repeat purchases while
 * a spinner replaces the button.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Purchase;
using System.Collections.Generic;

public class DayOfTheDeadGiftBox : PopupPanel, MTPurchaseManagerPurchaseListener
{
    [SerializeField] Transform _awardsView;
    [SerializeField] GameObject _purchaseButton;
    [SerializeField] GameObject _loadingImage;
    [SerializeField] float _loadingAngleSpeed;
    [SerializeField] Text _textPrice;
    [SerializeField] Text _textOriginalPrice;

    DiamondPayItem _payItem;
    IAPItem _iapItem;
    string _source;
    bool _purchasing;

    /// <summary>
    /// Stricter than a price-only check: the pay item also needs a non-empty original price,
    /// because UpdateView writes that price with no fallback.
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
        string originalPriceString = payItem.GetOriginalPriceString();
        if (string.IsNullOrEmpty(originalPriceString))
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
        // The pay item's key is expected to be in the IAP config. UpdateView and the tracking call
        // below read _iapItem with no null check.
        _iapItem = IAPConfig.Current.GetIAPItemByKey(_payItem.iapKey);
        _purchasing = false;
        
        UpdateView();

        Tracker.Instance.Track("giftBox", new string[] { "BoxShow", _source, _iapItem.iapKey, _iapItem.iapID });
    }

    void UpdateView()
    {
        string priceString = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);
        _textPrice.text = priceString;

        _textOriginalPrice.text = _payItem.GetOriginalPriceString();

        // Coin
        Text coinText = _awardsView.Find("CoinText").GetComponent<Text>();
        List<SystemAwardItem> awards = _iapItem.awardItems;
        // Only diamond awards are shown, and other types are skipped. If there are several diamond
        // awards, the coin text keeps the last one's amount.
        for (int i = 0; i < awards.Count; ++i)
        {
            SystemAwardItem award = awards[i];
            if (award.type == SysteItemType.Diamond)
            {
                coinText.text = award.numToString();
                continue;
            }
        }

        // Resets the spinner and button here because UpdateView runs on every show.
        _loadingImage.gameObject.SetActive(false);
        _purchaseButton.SetActive(true);
        Text purchaseText = _purchaseButton.transform.Find("Content/txt").GetComponent<Text>();
        purchaseText.text = priceString;
        transform.Find("Content/TimeInfo").gameObject.SetActive(false);
    }

    /// <summary>
    /// Rotates the spinner about z by _loadingAngleSpeed degrees per second while it is visible.
    /// </summary>
    void Update()
    {
        if (_loadingImage.activeSelf)
        {
            Vector3 euler = _loadingImage.transform.localEulerAngles;
            euler.z += Time.deltaTime * _loadingAngleSpeed;
            _loadingImage.transform.localEulerAngles = euler;
        }
    }

    /// <summary>
    /// Does nothing during a purchase. OnPurchaseFinished closes the panel once _purchasing is
    /// cleared.
    /// </summary>
    public void Close()
    {
        if (_purchasing)
        {
            return;
        }
        PopupPanelManager.Current.HideDayOfTheDeadGiftBox(this, PopupPanelCloseType.Close);
    }

    public void Purchase()
    {
        if (_purchasing)
        {
            return;
        }
        Tracker.Instance.Track("giftBox", new string[] { "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapID });
        MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.GiftBox.ToString(), this);
    }

    /// <summary>
    /// Escape goes through Close, so during a purchase it reports true while the panel stays open.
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

    /// <summary>
    /// Ignores results for other ids. For this item, it restores the button, shows the result
    /// prompt, then closes.
    /// </summary>
    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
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
