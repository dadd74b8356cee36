/*
 * Purchase panel for the winter sale gift. On show it takes the pay item from the panel data,
 * resolves its IAP item, fills the price and award labels and tracks the display. Purchase starts
 * a purchase with the panel as listener, and the start and finish callbacks toggle a spinner,
 * block closing while buying, show the result prompt and close. Update turns the spinner and
 * counts down the offer time, closing once PromotionWinter reports none left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using DG.Tweening;
using QuabeRex.Purchase;

public class WinterSaleActivityMainUI : PopupPanel, MTPurchaseManagerPurchaseListener
{
    public Transform awardsView;

    public Button purchaseBtn;
    public Button closeBtn;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;

    public UITextLanguage textOffPrice;
    public Text textTimeLeft;

    DiamondPayItem _payItem;
    IAPItem _iapItem;
    string _source;

    /// <summary>
    /// True between purchase start and finish; Close and CanEscape do nothing while it is set.
    /// </summary>
    bool _purchasing = false;
    /// <summary>
    /// Degrees per second added to the spinner's z rotation.
    /// </summary>
    float _loadingAngleSpeed = -200f;

    int _lastTimeLeft = -1;

    /// <summary>
    /// A null pay item counts as unavailable.
    /// </summary>
    public static bool PriceAvailable(DiamondPayItem payItem) {
        if (payItem != null) {
            return payItem.PriceAvailable();
        }
        return false;
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public void Close() {
        if (_purchasing == false) {
            // Guards against calls after the Unity object was destroyed, where Unity's overloaded
            // == reports it as null.
            if (this != null && this.gameObject != null) {
                PopupPanelManager.Current.HideWinterSaleMainUI(this, PopupPanelCloseType.Close);
            }
        }
    }

    /// <summary>
    /// 购买按钮
    /// </summary>
    public void Purchase() {
        if (_purchasing == false) {
            Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapID);

            // Progress comes back through the listener methods below, which match on the IAP id.
            MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.WinterSaleBox.ToString(), this, MTPurchaseResult.None);
        }
    }

    #region MTPurchaseManagerPurchaseListener
    public void OnPurchaseStarted(string key) {
        // Callbacks for other items are ignored.
        if (key == _iapItem.iapID) {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result) {
        if (this != null && this.gameObject != null) {
            if (key == _iapItem.iapID) {
                // Cleared before Close, which would otherwise refuse to hide the panel.
                _purchasing = false;
                loadingImage.gameObject.SetActive(false);
                purchaseBtn.gameObject.SetActive(true);

                PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));

                Close();
            }
        }
    }
    #endregion

    protected override void Awake() {
        base.Awake();

        purchaseBtn.onClick.AddListener(Purchase);
        closeBtn.onClick.AddListener(Close);
    }

    void Update() {
        if (loadingImage.activeSelf) {
            Vector3 euler = loadingImage.transform.localEulerAngles;
            euler.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = euler;
        }
        // At 0 or -1 (offer bought, activity closed or caches missing) the panel closes itself.
        int leftTime = PromotionWinter.Instance.GetCurrentGiftLeftTime();
        if (leftTime > 0) {
            if (_lastTimeLeft != leftTime) {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, leftTime));
                _lastTimeLeft = leftTime;
            }
        }
        else {
            Close();
        }
    }

    protected override void OnShowEffectStart() {
        base.OnShowEffectStart();

        _payItem = _popupPanelAnimInfo.data as DiamondPayItem;
        _source = _popupPanelAnimInfo.trackV4;
        // The panel data must be a DiamondPayItem; trackV4 supplies the source used by every track
        // call.
        _iapItem = IAPConfig.Current.GetIAPItemByKey(_payItem.iapKey);

        _purchasing = false;

        UpdateView();

        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapID);
    }

    public override bool CanEscape() {
        // A back press is refused during a purchase; otherwise the panel closes and reports the
        // escape as handled.
        if (!base.CanEscape() || _purchasing) {
            return false;
        }

        Close();
        return true;
    }

    private void UpdateView() {
        textPrice.text = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);
        textOriginalPrice.text = _payItem.GetOriginalPriceString();
        textOffPrice.arg = _payItem.GetOffStr();

        Text coinText = awardsView.Find("3000Coin").GetComponent<Text>();
        Text boostText = awardsView.Find("30min").GetComponent<Text>();
        Text buffText = awardsView.Find("X3").GetComponent<Text>();
        // Each award label shows -- unless the IAP item has an award of its type, and a later
        // award of the same type overwrites an earlier one.
        coinText.text = "--";
        boostText.text = "--";
        buffText.text = "--";
        List<SystemAwardItem> awards = _iapItem.awardItems;
        for (int i = 0; i < awards.Count; i++) {
            SystemAwardItem item = awards[i];
            if (item.type == SysteItemType.Diamond) {
                coinText.text = item.numToString();
            }
            else if(item.type == SysteItemType.UnlimitEnergy) {
                boostText.text = item.numToString();
            }
            else if (item.type == SysteItemType.StartProp) {
                buffText.text = item.numToString();
            }
        }
        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }
}
