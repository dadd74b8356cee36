/*
 * Purchase popup for the clock combination sale. On show it reads the DiamondPayItem and tracking
 * source from the panel's animation info, looks up the matching IAP item, and fills the title,
 * prices, discount and reward slots. Purchase passes the IAP ID to MTPurchaseManager with this
 * panel as listener. The start and finish callbacks toggle _purchasing, the spinning loading image
 * and the buy button. Close and escape are refused during a purchase, and Update closes the panel
 * when the gift time is no longer positive.
 */
using System.Collections.Generic;
using QuabeRex.Purchase;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 组合促销――座钟礼包活动的主界面
/// </summary>
public class CombinationClockSaleActivityMainUI : PopupPanel, MTPurchaseManagerPurchaseListener
{
    public UnityEngine.UI.Button purchaseBtn;
    public UnityEngine.UI.Button closeBtn;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public Text textTimeLeft;
    public Text textTitle;
    /// <summary>
    /// UpdateView fills these slots in order with non-diamond rewards and hides any unused slots.
    /// </summary>
    public List<SystemAwardItemView> awardItemViews = new List<SystemAwardItemView>();
    // 福袋金币、体力石数量
    public Text textAwardGold;
    
    private DiamondPayItem _payItem;
    private IAPItem _iapItem;
    private string _source; // 购买来源
    /// <summary>
    /// Set by OnPurchaseStarted and cleared by OnPurchaseFinished for this panel's item; while
    /// true, Purchase, Close and CanEscape do nothing.
    /// </summary>
    private bool _purchasing;

    /// <summary>
    /// Degrees per second applied to the spinner's z angle; the value is negative, so the angle
    /// decreases each frame.
    /// </summary>
    private float _loadingAngleSpeed = -200.0f;
    /// <summary>
    /// Last seconds value written to textTimeLeft; starting at -1 guarantees the first positive
    /// reading is written.
    /// </summary>
    private int _lastTimeLeft = -1;

    protected override void Awake()
    {
        base.Awake();
        purchaseBtn.onClick.AddListener(Purchase);
        closeBtn.onClick.AddListener(Close);
    }

    public static bool PriceAvailable(DiamondPayItem payItem)
    {
        return payItem != null && payItem.PriceAvailable();
    }

    public void Close()
    {
        // this != null uses Unity's overloaded equality, so a destroyed panel is not handed back
        // to the manager.
        if (!_purchasing
            && this != null
            && this.gameObject != null) {
            PopupPanelManager.Current.HideCombination_Clock_SaleMainUI(this, PopupPanelCloseType.Close);
        }
    }

    public void Purchase()
    {
        // _iapItem is assigned in OnShowEffectStart, so Purchase relies on the panel having been
        // shown first.
        if (!_purchasing) {
            Tracker.Instance.Track("giftBox", "GiftBuy",  _source,  _iapItem.iapKey,  _iapItem.iapID);
            MTPurchaseManager.Instance.PurchaseItem(this._iapItem.iapID, PaySourceVia.CombinationClockSaleBox.ToString(), this);
        }
    }

    private void Update()
    {
        if (loadingImage.activeSelf) {
            Vector3 angle = loadingImage.transform.localEulerAngles;
            angle.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = angle;
        }
        // The label is rewritten only when the whole-second value changes. A value of zero or
        // less, including the -1 returned when the promotion has no gift, closes the panel.
        int currentTimeLeft = PromotionCombinationClockSale.Instance.GetCurrentGiftLeftTime();
        // ReSharper disable once InvertIf
        if (currentTimeLeft > 0) {
            if (_lastTimeLeft != currentTimeLeft) {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime (Mathf.Max(0, currentTimeLeft));
                _lastTimeLeft = currentTimeLeft;
            }
        } else {
            this.Close();
        }
    }

    #region MTPurchaseManagerPurchaseListener 成员
    public void OnPurchaseStarted(string key)
    {
        // Callbacks for other items are ignored by comparing the key with this panel's IAP ID.
        if (key == _iapItem.iapID) {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        // 调用的地方几乎不会产生为空的情况，但是因为购买的不确定时间很长，内部面板被销毁的时机难以确定，这里可以做双重保险，怕报错
        if (this != null
            && this.gameObject != null
            && key == _iapItem.iapID) {
            _purchasing = false;
            loadingImage.gameObject.SetActive(false);
            purchaseBtn.gameObject.SetActive(true);
            // The prompt box receives the result whether or not the purchase succeeded.
            // _purchasing is already cleared here, so the following Close is not blocked.
            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));
            this.Close();
        }
    }
    #endregion

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The panel data must be a DiamondPayItem, because its iapKey is read on the next lines to
        // find the IAP item.
        _payItem = _popupPanelAnimInfo.data as DiamondPayItem;
        _source = _popupPanelAnimInfo.trackV4;
        _iapItem = IAPConfig.Current.GetIAPItemByKey(_payItem.iapKey);
        
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source,  _iapItem.iapKey,  _iapItem.iapID);
    }

    public override bool CanEscape()
    {
        // Escape is refused during a purchase; otherwise the panel closes itself and reports the
        // escape as handled.
        if( !base.CanEscape() || this._purchasing ) {
            return false;
        }
        this.Close();
        return true;
    }

    void UpdateView()
    {
        ActivityConfig config = ActivityManager.Instance.GetConfig(ActivityType.Combination_Clock_Sale);
        if (config != null) {
            textTitle.text = LangConfig.Current.GetLangByKey(config.PromotionSaleTitleKey);
        }
        textPrice.text = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);
        textOriginalPrice.text = _payItem.GetOriginalPriceString();
        textOffPrice.arg = this._payItem.GetOffStr();
        var list = _iapItem.awardItems;
        int count = 0;
        // Diamond rewards only set textAwardGold, and if several exist the last one wins. Every
        // other reward takes the next slot until the slots run out, and extra rewards are not
        // shown. UnlimitEnergy icons are sized 105x80 and all others 105x123.
        for(int i = 0;i < list.Count; i++){
            var item = list[i];
            if (item.type == SysteItemType.Diamond) {
                textAwardGold.text = item.numToString();
            } else {
                if (count < awardItemViews.Count) {
                    awardItemViews[count].UpdateView(item);
                    awardItemViews[count].gameObject.SetActive(true);
                    var image = awardItemViews[count].transform.GetComponentInChildren<Image>();
                    if (image != null) {
                        image.rectTransform.sizeDelta = item.type == SysteItemType.UnlimitEnergy ? new Vector2(105.0f, 80f) : new Vector2(105f, 123f);
                    }
                    count++;
                }
            }
        }
        for (int i = count; i < awardItemViews.Count; i++) {
            awardItemViews[i].gameObject.SetActive(false);    
        }

        // Returns the purchase controls to their idle state: spinner hidden, buy button visible.
        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }
}
