/*
 * Shows the package sale popup and runs its in-app purchase. When the show effect starts, the
 * panel reads a DiamondPayItem and a tracking source from its animation info, looks up the
 * matching IAP item, and fills the price, title and award slots. Purchase sends the request with
 * this panel as listener. The manager's started and finished callbacks set and clear _purchasing
 * and swap the loading spinner for the buy button. On finish, a result prompt is shown and the
 * panel closes. While _purchasing is true, Close, escape and repeat Purchase calls do nothing.
 * Every frame, Update spins the spinner, refreshes the countdown and closes the panel once time is
 * up.
 */
using System.Collections.Generic;
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;
 
public class CombinationPackageSaleActivityMainUI : PopupPanel, MTPurchaseManagerPurchaseListener
{
    public Button purchaseBtn;

    [Tooltip("close按钮")] public Button closeBtn;

    [Tooltip("等待图片")] public GameObject loadingImage;

    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public Text textTimeLeft;

    public Text textTitle;
    public Text textAwardGold;
    public List<SystemAwardItemView> awardItemViews = new List<SystemAwardItemView>();

    /// <summary>
    /// Degrees per second added to the spinner's z angle each frame; the negative value makes the
    /// angle decrease over time.
    /// </summary>
    private float _loadingAngleSpeed = -200;
    private DiamondPayItem _payItem;
    private IAPItem _iapItem;

    private string _source;
    private bool _purchasing;

    /// <summary>
    /// Starts at -1 so the first positive left time always differs and is written to textTimeLeft.
    /// </summary>
    int _lastTimeLeft = -1;

    public static bool PriceAvailable(DiamondPayItem payItem)
    {
        // A null item counts as having no available price.
        if (payItem != null)
            return payItem.PriceAvailable();

        return false;
    }

    public void Close()
    {
        // Ignored while a purchase is in progress. The this and gameObject checks use Unity's
        // overloaded null comparison, so a destroyed panel is not hidden twice.
        if (!_purchasing && this != null && gameObject != null)
        {
            PopupPanelManager.Current.HideCombination_Package_SaleMainUI(this, PopupPanelCloseType.Close);
        }
    }

    // 购买
    public void Purchase()
    {
        // _purchasing is only set when the purchase manager calls OnPurchaseStarted with this
        // item's id.
        if (_purchasing)
            return;

        // The GiftBuy event is tracked before the request, with the source, IAP key and IAP id.
        Tracker.Instance.Track("giftBox", new[] { "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapID });
        MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.CombinationPackageSaleBox.ToString(), this);
    }

    public void OnPurchaseStarted(string key)
    {
        // The listener may be told about other items, so only a matching IAP id changes this
        // panel's state.
        if (key == _iapItem.iapID)
        {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        // The callback can arrive after the panel was destroyed, so the Unity null checks come
        // before any UI is touched.
        if (this != null && gameObject != null && key == _iapItem.iapID)
        {
            // This must be cleared before Close below, because Close does nothing while
            // _purchasing is true.
            _purchasing = false;
            loadingImage.gameObject.SetActive(false);
            purchaseBtn.gameObject.SetActive(true);

            // 显示购买结果提示
            PopupPanelManager.Current.ShowPurchasePromptBox(
                new PurchasePromptBoxInfo(result, _iapItem));

            // The panel closes whatever the purchase result was, after the prompt box has been
            // queued.
            Close();
        }
    }

    #region MonoBehavouir

    protected override void Awake()
    {
        base.Awake();
        // The buttons are wired once in Awake, and the same handlers serve every later showing of
        // the panel.
        purchaseBtn.onClick.AddListener(Purchase);
        closeBtn.onClick.AddListener(Close);
    }

    private void Update()
    {
        // The spinner turns only while it is visible, which is between OnPurchaseStarted and
        // OnPurchaseFinished.
        if (loadingImage.activeSelf)
        {
            var rot = loadingImage.transform.localEulerAngles;
            rot.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = rot;
        }

        // The label is rewritten only when the whole-second value changes. For example, 125 is
        // written once, and then nothing changes until the value becomes 124.
        int leftTime = PromotionCombinationPackageSale.Instance.GetCurrentGiftLeftTime();
        if (leftTime > 0)
        {
            if (_lastTimeLeft != leftTime)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, leftTime));
                _lastTimeLeft = leftTime;
            }
        }
        else
        {
            // At zero or below, Close is attempted every frame; while a purchase is running Close
            // does nothing, so the panel stays open until OnPurchaseFinished.
            Close();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        // Because of the as cast, data that is not a DiamondPayItem gives null, and the iapKey
        // lookup below then fails.
        _payItem = _popupPanelAnimInfo.data as DiamondPayItem;
        _source = _popupPanelAnimInfo.trackV4;
        _iapItem = IAPConfig.Current.GetIAPItemByKey(_payItem.iapKey);
        // Reset on each showing so a reused panel starts out able to buy.
        _purchasing = false;

        UpdateView();
        Tracker.Instance.Track("giftBox", new[] { "BoxShow", _source, _iapItem.iapKey, _iapItem.iapID });
    }

    public override bool CanEscape()
    {
        // Escape is consumed only when the base allows it and no purchase is running. Otherwise
        // false is returned and the panel stays open.
        if (base.CanEscape() && !_purchasing)
        {
            Close();
            return true;
        }

        return false;
    }

    #endregion

    private void UpdateView()
    {
        ActivityConfig config = QuabeRex.Singleton<ActivityManager>.Instance.GetConfig(ActivityType.Combination_Package_Sale);
        // Without a config, the title keeps whatever text it already has.
        if (config != null)
        {
            // 标题
            textTitle.text = LangConfig.Current.GetLangByKey(config.PromotionSaleTitleKey);
        }

        // 价格
        textPrice.text = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);
        // The live store price comes from the purchase manager, while the original price and
        // discount text come from the pay item.
        textOriginalPrice.text = _payItem.GetOriginalPriceString();
        textOffPrice.arg = _payItem.GetOffStr();

        // 奖励
        var awardItems = _iapItem.awardItems;
        // Counts the award slots filled so far, which lags behind i whenever diamond items are
        // skipped.
        int index = 0;
        for (var i = 0; i < awardItems.Count; i++)
        {
            var item = awardItems[i];
            // Diamond awards go to textAwardGold instead of a slot; if several are listed, the
            // last one's text remains.
            if (item.type == SysteItemType.Diamond)
            {
                textAwardGold.text = item.numToString();
            }
            else
            {
                // Non-diamond items beyond the number of slots are not shown.
                if (index < awardItemViews.Count)
                {
                    awardItemViews[index].UpdateView(item);
                    awardItemViews[index].gameObject.SetActive(true);
                    var image = awardItemViews[index].transform.GetComponentInChildren<Image>();
                    if (image != null)
                    {
                        // The first child Image is sized 105 by 80 for UnlimitEnergy items and 105
                        // by 123 for every other item type.
                        image.rectTransform.sizeDelta = item.type == SysteItemType.UnlimitEnergy ?
                            new Vector2(105, 80) : new Vector2(105, 123);
                    }
                    index++;
                }
            }
        }

        // Hides the unused slots. For example, with four slots and three awards, one of them
        // diamonds, slots 0 and 1 are filled and slots 2 and 3 are hidden.
        for (var i = index; i < awardItemViews.Count; i++)
        {
            awardItemViews[i].gameObject.SetActive(false);
        }

        // Resets the buttons to the idle state that OnPurchaseStarted and OnPurchaseFinished
        // toggle.
        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }

}
