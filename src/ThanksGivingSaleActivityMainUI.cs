/*
 * Runs a four-tier holiday sale popup. It reads each gift's purchase state from
 * PromotionThanksGiving, shows bought or unbought visuals and store prices, and starts purchases
 * through MTPurchaseManager, receiving their start and finish callbacks as a listener. A button
 * click stores its tier in _currentIndex, and GetCurPurchaseItem and SyncLoadingImgPos both read
 * it to tell which item is in flight. _purchasing is raised when a purchase starts and cleared
 * when it finishes or the view refreshes; while it is set, clicks and Close are ignored. The
 * fourth tier unlocks only after the first three are bought, and once it is bought the panel
 * closes on refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Purchase;
using Spine.Unity;

public class ThanksGivingSaleActivityMainUI : PopupPanel, MTPurchaseManagerPurchaseListener
{
    public Button closeBtn;
    public Button firstPayBtn;
    /// <summary>
    /// UpdateView toggles each tier's pay object and already-paid object as a pair: the first shows
    /// while the tier is unbought, the second after purchase.
    /// </summary>
    public GameObject firstPayObj;
    public GameObject firstAlreadyPayObj;

    public Button secondPayBtn;
    public GameObject secondPayObj;
    public GameObject secondAlreadyPayObj;
    public UITextLanguage secondPriceOff;
    public Text secondCurPriceText;
    public Text secondOriginPriceText;

    public Button thirdPayBtn;
    public GameObject thirdPayObj;
    public GameObject thirdAlreadyPayObj;
    public UITextLanguage thirdPriceOff;
    public Text thirdCurPriceText;
    public Text thirdOriginPriceText;

    public Button fourthPayBtn;
    /// <summary>
    /// OnShowEffectDone plays "strike_1" then loops "still_2" when the fourth tier is unlocked,
    /// otherwise it loops "still_1".
    /// </summary>
    public SkeletonGraphic fourthPaySpine;

    /// <summary>
    /// Spinner shown while a purchase runs; Update turns it and SyncLoadingImgPos places it over
    /// the tier being bought.
    /// </summary>
    public GameObject loadingImg;

    private DiamondPayItem _firstPayItem;
    private IAPItem _firstIapItem;
    /// <summary>
    /// Filled by InitGift from the model; any non-zero purchase state counts as bought.
    /// </summary>
    private bool _isFirstPurchase = false;

    private DiamondPayItem _secondPayItem;
    private IAPItem _secondIapItem;
    private bool _isSecondPurchase = false;

    private DiamondPayItem _thirdPayItem;
    private IAPItem _thirdIapItem;
    private bool _isThirdPurchase = false;

    private DiamondPayItem _fourthPayItem;
    private IAPItem _fourthIapItem;
    private bool _isFourthPurchase = false;


    /// <summary>
    /// Tier being bought, from 1 to 4; set by the button handlers and reset to 1 on each show.
    /// </summary>
    private int _currentIndex = 1;
    /// <summary>
    /// Taken from the popup's anim info on show and sent with every tracker event.
    /// </summary>
    private string _source = null;

    /// <summary>
    /// Degrees per second about z; at -200 one full turn takes 1.8 seconds.
    /// </summary>
    private float _loadingAngleSpeed = -200;

    /// <summary>
    /// Set in OnPurchaseStarted and cleared in OnPurchaseFinished or UpdateView.
    /// </summary>
    private bool _purchasing = false;

    /// <summary>
    /// Returns false for a null item, otherwise the item's own PriceAvailable result.
    /// </summary>
    public static bool PriceAvailable(DiamondPayItem payItem)
    {
        if (payItem != null)
        {
            return payItem.PriceAvailable();
        }
        return false;
    }

    /// <summary>
    /// Ignored while a purchase runs or the panel is animating; otherwise tracks event "2" with
    /// source and tier. When isFree is true it passes MTPurchaseResult.Succ to the manager instead
    /// of None; the first and fourth buttons pass true.
    /// </summary>
    public void Purchase(IAPItem itemValue, bool isFree)
    {
        if (_purchasing || IsShowingOrHiding())
        {
            return;
        }

        Tracker.Instance.Track("ThanksgivingPanel", new string[] { "2", _source, _currentIndex.ToString() });

        if (isFree)
        {
            MTPurchaseManager.Instance.PurchaseItem(itemValue.iapID, PaySourceVia.ThanksGivingSaleBox.ToString(), this, MTPurchaseResult.Succ);
        }
        else
        {
            MTPurchaseManager.Instance.PurchaseItem(itemValue.iapID, PaySourceVia.ThanksGivingSaleBox.ToString(), this, MTPurchaseResult.None);
        }
    }


    public void OnPurchaseStarted(string key)
    {
        // Only a key that matches the current tier's iapID is handled, so callbacks for other
        // items leave this panel untouched.
        if (key == GetCurPurchaseItem().iapID)
        {
            _purchasing = true;

            SyncLoadingImgPos();
        }
    }

    //IAP 成功后应该将购买的物品清单弹窗，由于这里需要特化处理，故覆盖
    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        // Unity's overloaded == treats a destroyed object as null, so a late callback cannot reach
        // a panel that is already gone.
        if (this == null || this.gameObject == null)
        {
            return;
        }

        if (key == GetCurPurchaseItem().iapID)
        {
            // _purchasing must be cleared before Close, which otherwise returns early and leaves
            // the panel open.
            _purchasing = false;

            loadingImg.SetActive(false);

            PopupPanelManager.Current.ShowPurchasePromptBox(
                new PurchasePromptBoxInfo(result, GetCurPurchaseItem(), null));
            Close();
        }
    }

    /// <summary>
    /// Refuses while a purchase runs, so the panel stays until the manager reports a finish;
    /// otherwise it tracks event "3" and hides through PopupPanelManager.
    /// </summary>
    public void Close()
    {
        if (_purchasing)
        {
            return;
        }

        if (this == null || this.gameObject == null)
        {
            return;
        }
        Tracker.Instance.Track("ThanksgivingPanel", new string[] { "3", _source });
        PopupPanelManager.Current.HideThanksGivingSaleMainUI(this, PopupPanelCloseType.Close);
    }

    protected override void Awake()
    {
        base.Awake();

        closeBtn.onClick.AddListener(Close);

        // Each handler stores its tier before calling Purchase, because the purchase callbacks
        // find the item through _currentIndex.
        firstPayBtn.onClick.AddListener(() =>
        {
            if (_purchasing)
            {
                return;
            }

            _currentIndex = 1;
            Purchase(_firstIapItem, true);
        });

        secondPayBtn.onClick.AddListener(() =>
        {
            if (_purchasing)
            {
                return;
            }
            _currentIndex = 2;
            Purchase(_secondIapItem, false);
        });

        thirdPayBtn.onClick.AddListener(() =>
        {
            if (_purchasing)
            {
                return;
            }

            _currentIndex = 3;
            Purchase(_thirdIapItem, false);
        });

        fourthPayBtn.onClick.AddListener(()=>
        {
            if (_purchasing)
            {
                return;
            }
            _currentIndex = 4;
            Purchase(_fourthIapItem, true);
        });

        // Paired with the unregister in OnDestroy; RefreshView reruns whenever the promotion's
        // purchase state changes.
        EventManager.RegisterEvent("PromotionThanksGiving.PurchaseStateChanged", RefreshView);
    }


    void Update()
    {
        if (loadingImg.activeSelf)
        {
            Vector3 euler = loadingImg.transform.localEulerAngles;
            // At 60 fps, deltaTime is about 0.0167, which gives roughly -3.3 degrees per frame.
            euler.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImg.transform.localEulerAngles = euler;
        }
    }

    protected override void OnDestroy()
    {
        // Removes the listener added in Awake so the event no longer calls into a destroyed panel.
        EventManager.UnregisterEvent("PromotionThanksGiving.PurchaseStateChanged", RefreshView);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Without an active promotion, InitGift would have no gifts to read, so the panel closes
        // before any refresh.
        if (PromotionThanksGiving.Instance == null)
        {
            this.Close();
            return;
        }
        _currentIndex = 1;
        _source = _popupPanelAnimInfo.trackV4;
        RefreshView();
        Tracker.Instance.Track("ThanksgivingPanel", new string[] { "1", _source });
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        // The fourth button is enabled only when the first three tiers are all bought.
        if (_isFirstPurchase && _isSecondPurchase && _isThirdPurchase) //fourth
        {
            fourthPayBtn.enabled = true;

            // A DefaultMix of 0 makes each animation switch cut straight over with no crossfade.
            fourthPaySpine.AnimationState.Data.DefaultMix = 0;
            fourthPaySpine.AnimationState.SetAnimation(0, "strike_1", false);
            fourthPaySpine.AnimationState.Data.DefaultMix = 0.0f;
            // With a delay of 0, "still_2" is queued to loop as soon as "strike_1" ends.
            fourthPaySpine.AnimationState.AddAnimation(0, "still_2", true, 0);
        }
        else
        {
            fourthPayBtn.enabled = false;

            fourthPaySpine.AnimationState.Data.DefaultMix = 0;
            fourthPaySpine.AnimationState.SetAnimation(0, "still_1", true);
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        // Escape goes through Close so the tracking and the purchase guard apply; it reports true
        // even when Close returns early.
        Close();
        return true;
    }


    private void RefreshView()
    {
        InitGift();

        // The fourth gift is the last tier, so buying it closes the panel instead of redrawing it.
        if (_isFourthPurchase)
        {
            Close();
            return;
        }


        UpdateView();
    }

    /// <summary>
    /// Resolves each gift's IAP item through IAPConfig by its iapKey; a state of 0 means unbought,
    /// any other value means bought.
    /// </summary>
    private void InitGift()
    {
        _firstPayItem = PromotionThanksGiving.Instance.FirstGift;
        _firstIapItem = IAPConfig.Current.GetIAPItemByKey(_firstPayItem.iapKey);
        if (PromotionThanksGiving.Instance.GetModel().firstGiftPurchaseState == 0)
        {
            _isFirstPurchase = false;
        }
        else
        {
            _isFirstPurchase = true;
        }

        _secondPayItem = PromotionThanksGiving.Instance.SecondGift;
        _secondIapItem = IAPConfig.Current.GetIAPItemByKey(_secondPayItem.iapKey);
        if (PromotionThanksGiving.Instance.GetModel().secondGiftPurchaseState == 0)
        {
            _isSecondPurchase = false;
        }
        else
        {
            _isSecondPurchase = true;
        }

        _thirdPayItem = PromotionThanksGiving.Instance.ThirdGift;
        _thirdIapItem = IAPConfig.Current.GetIAPItemByKey(_thirdPayItem.iapKey);
        if (PromotionThanksGiving.Instance.GetModel().thirdGiftPurchaseState == 0)
        {
            _isThirdPurchase = false;
        }
        else
        {
            _isThirdPurchase = true;
        }

        _fourthPayItem = PromotionThanksGiving.Instance.FourthGift;
        _fourthIapItem = IAPConfig.Current.GetIAPItemByKey(_fourthPayItem.iapKey);
        if (PromotionThanksGiving.Instance.GetModel().fourthGiftPurchaseState == 0)
        {
            _isFourthPurchase = false;
        }
        else
        {
            _isFourthPurchase = true;
        }
    }

    private void UpdateView()
    {
        // Clearing _purchasing here means a state-change event also releases a purchase lock.
        loadingImg.SetActive(false);
        _purchasing = false;

        if (_isFirstPurchase)
        {
            firstPayBtn.enabled = false;
            firstAlreadyPayObj.SetActive(true);
            firstPayObj.SetActive(false);
        }
        else
        {
            firstPayBtn.enabled = true;
            firstAlreadyPayObj.SetActive(false);
            firstPayObj.SetActive(true);
        }

        if (_isSecondPurchase)
        {
            secondPayBtn.enabled = false;
            secondAlreadyPayObj.SetActive(true);
            secondPayObj.SetActive(false);
        }
        else
        {
            secondPayBtn.enabled = true;
            secondAlreadyPayObj.SetActive(false);
            secondPayObj.SetActive(true);
        }

        // The current price comes from the store; the original price falls back to it when the
        // item supplies none, so both labels then match.
        string secondCurPriceStr = MTPurchaseManager.Instance.PriceStringOfItem(_secondIapItem.iapID);
        secondCurPriceText.text = secondCurPriceStr;
        string secondOriginPriceStr = _secondPayItem.GetOriginalPriceString();
        secondOriginPriceStr = string.IsNullOrEmpty(secondOriginPriceStr) ? secondCurPriceStr : secondOriginPriceStr;
        secondOriginPriceText.text = secondOriginPriceStr;
        // The discount text is passed as the localized label's argument.
        secondPriceOff.arg = _secondPayItem.GetOffStr();

        if (_isThirdPurchase)
        {
            thirdPayBtn.enabled = false;
            thirdAlreadyPayObj.SetActive(true);
            thirdPayObj.SetActive(false);
        }
        else
        {
            thirdPayBtn.enabled = true;
            thirdAlreadyPayObj.SetActive(false);
            thirdPayObj.SetActive(true);
        }

        string thirdCurPriceStr = MTPurchaseManager.Instance.PriceStringOfItem(_thirdIapItem.iapID);
        thirdCurPriceText.text = thirdCurPriceStr;
        string thirdOriginPrceStr = _thirdPayItem.GetOriginalPriceString();
        thirdOriginPrceStr = string.IsNullOrEmpty(thirdOriginPrceStr) ? thirdCurPriceStr : thirdOriginPrceStr;
        thirdOriginPriceText.text = thirdOriginPrceStr;
        thirdPriceOff.arg = _thirdPayItem.GetOffStr();

        if (_isFirstPurchase && _isSecondPurchase && _isThirdPurchase)
        {
            fourthPayBtn.enabled = true;
        }
        else
        {
            fourthPayBtn.enabled = false;
        }
        // Each refresh resets the spine to loop "still_1"; the unlocked animation is chosen only
        // in OnShowEffectDone.
        fourthPaySpine.AnimationState.Data.DefaultMix = 0;
        fourthPaySpine.AnimationState.SetAnimation(0, "still_1", true);
    }

    private IAPItem GetCurPurchaseItem()
    {
        if (_currentIndex == 1)
        {
            return _firstIapItem;
        }
        else if (_currentIndex == 2)
        {
            return _secondIapItem;
        }
        else if (_currentIndex == 3)
        {
            return _thirdIapItem;
        }
        else if (_currentIndex == 4)
        {
            return _fourthIapItem;
        }
        // Any index outside 1 to 4 falls back to the first item.
        return _firstIapItem;
    }

    private void SyncLoadingImgPos()
    {
        if (_currentIndex == 1)
        {
            // Each tier has a fixed x and all share a y of -176.1. An index outside 1 to 4 leaves
            // the position unchanged, but the spinner is still shown.
            loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-676, -176.1f);
        }
        else if (_currentIndex == 2)
        {
            loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-276, -176.1f);
        }
        else if (_currentIndex == 3)
        {
            loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(135, -176.1f);
        }
        else if (_currentIndex == 4)
        {
            loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(642, -176.1f);
        }
        loadingImg.SetActive(true);
    }
}
