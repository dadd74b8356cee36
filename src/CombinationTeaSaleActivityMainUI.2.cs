using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Purchase;
using UnityEngine.UI;

/// <summary>
/// Popup for the tea-sale bundle. It also listens to purchase callbacks so it can lock itself while
/// this bundle's purchase is running.
/// </summary>
public class CombinationTeaSaleActivityMainUI : PopupPanel, MTPurchaseManagerPurchaseListener
{
    public Button purchaseBtn;
    public Button closeBtn;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public Text textTimeLeft;
    public Text textTitle;
    public Text textAwardGold;
    public List<SystemAwardItemView> awardItemViews = new List<SystemAwardItemView>();

    private DiamondPayItem _payItem;
    private IAPItem _iapItem;
    private string _source;
    private bool _purchasing;
    private float _loadingAngleSpeed = -200;
    private int _lastTimeLeft = -1;
    
    public static bool PriceAvailable(DiamondPayItem payItem)
    {
        if (payItem != null)
        {
            return payItem.PriceAvailable();
        }

        return false;
    }

    public void Close()
    {
        // The popup stays open during a purchase so that OnPurchaseFinished can still show the
        // result prompt from it.
        if (!_purchasing)
        {
            // Unity's overloaded == makes a destroyed component compare equal to null, so calls
            // that arrive after the panel is destroyed do nothing.
            if (this != null && gameObject != null)
            {
                PopupPanelManager.Current.HideCombination_Tea_SaleMainUI(this);
            }
        }
    }

    public void Purchase()
    {
        // Repeated taps are ignored once OnPurchaseStarted has set _purchasing.
        if (!_purchasing)
        {
            Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapID);
            MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.CombinationTeaSaleBox.ToString(), this);
        }
    }

    // MTPurchaseManagerPurchaseListener
    public void OnPurchaseStarted(string key)
    {
        // The manager can report other items too. Only this bundle's id changes the popup state.
        if (key == _iapItem.iapID)
        {
            _purchasing = true;

            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        if (this != null && gameObject != null)
        {
            if (key == _iapItem.iapID)
            {
                // _purchasing is cleared before Close() because Close refuses to hide the popup
                // while it is set.
                _purchasing = false;

                loadingImage.gameObject.SetActive(false);
                purchaseBtn.gameObject.SetActive(true);

                PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));
                Close();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        purchaseBtn.onClick.AddListener(Purchase);
        closeBtn.onClick.AddListener(Close);
    }

    void Update()
    {
        if (loadingImage.activeSelf)
        {
            Vector3 eulerAngles = loadingImage.transform.localEulerAngles;
            // A negative speed turns the spinner clockwise. At -200 degrees per second, one turn
            // takes 1.8 s.
            eulerAngles.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = eulerAngles;
        }

        int timeLeft = PromotionCombinationTeaSale.Instance.GetCurrentGiftLeftTime();
        if ( timeLeft > 0)
        {
            // The text is rewritten only when the whole-second value changes, not every frame.
            if (_lastTimeLeft != timeLeft)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
                _lastTimeLeft = timeLeft;
            }
        }
        else
        {
            // Zero or -1 (the sale ended or its state is not loaded) closes the popup. During a
            // purchase Close does nothing, so this check repeats every frame until the purchase
            // finishes.
            Close();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // data must be a DiamondPayItem. If it is not, _payItem is null and the next line throws.
        _payItem = (_popupPanelAnimInfo.data as DiamondPayItem);
        _source = _popupPanelAnimInfo.trackV4;
        _iapItem = IAPConfig.Current.GetIAPItemByKey(_payItem.iapKey);
        _purchasing = false;
        UpdateView();

        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapID);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape() || _purchasing)
        {
            return false;
        }

        // The back key closes the popup only when the base panel allows it and no purchase is
        // running.
        Close();
        return true;
    }

    private void UpdateView()
    {
        // UI 标题
        ActivityConfig activityConfig = ActivityManager.Instance.GetConfig(ActivityType.Combination_Tea_Sale);
        if (activityConfig != null)
        {
            textTitle.text = LangConfig.Current.GetLangByKey(activityConfig.PromotionSaleTitleKey);
        }

        // 价格
        textPrice.text = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);

        // 原价
        textOriginalPrice.text = _payItem.GetOriginalPriceString();

        // 折扣
        textOffPrice.arg = _payItem.GetOffStr();

        // 领取钻石数量
        List<SystemAwardItem> awardItems = _iapItem.awardItems;
        // Counts only non-diamond rewards. The diamond amount goes to textAwardGold, rewards
        // beyond the number of views are not shown, and unused views are hidden below.
        int item3NewIndex = 0;
        for (int i = 0; i < awardItems.Count; ++i)
        {
            SystemAwardItem systemAwardItem = awardItems[i];
            if (systemAwardItem.type == SysteItemType.Diamond)
            {
                textAwardGold.text = systemAwardItem.numToString();
                continue;
            }
            if (item3NewIndex < awardItemViews.Count)
            {
                awardItemViews[item3NewIndex].UpdateView(systemAwardItem);
                awardItemViews[item3NewIndex].gameObject.SetActive(true);
                Image item = awardItemViews[item3NewIndex].transform.GetComponentInChildren<Image>();
                if (item != null)
                {
                    // Unlimited-energy icons are 105x80; all other reward icons are 105x123.
                    item.rectTransform.sizeDelta = systemAwardItem.type == SysteItemType.UnlimitEnergy ? new Vector2(105f, 80f) : new Vector2(105f, 123f);
                }
                item3NewIndex++;
            }
        }

        for (int i = item3NewIndex; i < awardItemViews.Count; i++) {
            awardItemViews[i].gameObject.SetActive(false);
        }
        
        // 交易处理状态
        loadingImage.gameObject.SetActive(false);
        // Resets the purchase UI, because a reused popup may still show the spinner from an
        // earlier run.
        purchaseBtn.gameObject.SetActive(true);
    }
}
