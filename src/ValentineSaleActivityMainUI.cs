/*
 * Popup selling the Valentine gift bundle. It shows the price, original price, discount and award
 * counts for the pay item given as panel data, counts down the sale time and closes at zero.
 * Buying goes through MTPurchaseManager with this panel as listener. The purchase button disables
 * all buttons, OnPurchaseStarted swaps it for a spinning loading image, and OnPurchaseFinished
 * restores everything, shows a result prompt and closes. While a purchase runs, Close and escape
 * do nothing. The bird and info buttons close this panel and open the bird login panel.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.UI;

public class ValentineSaleActivityMainUI : PopupPanel, MTPurchaseManagerPurchaseListener
{
    public Transform goldAwardsView;
    public Transform propAwardsView;
    public Button purchaseBtn;
    public Button closeBtn;
    public Button infoBtn;
    public GameObject loadingImage;
    public Text textPrice;
    public Text textOriginalPrice;
    public UITextLanguage textOffPrice;
    public Text textTimeLeft;
    public Button birdBtn;
    public Button bird2Btn;

    private DiamondPayItem _payItem;
    private IAPItem _iapItem;

    private string _source;
    /// <summary>
    /// True from OnPurchaseStarted to OnPurchaseFinished for this panel's product; blocks closing.
    /// </summary>
    private bool _purchasing = false;

    /// <summary>
    /// Loading image rotation in degrees per second around z.
    /// </summary>
    private float _loadingAngleSpeed = -200f;
    private int _lastTimeLeft = -1;


    /// <summary>
    /// Null-safe price check; a null pay item counts as unavailable.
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
    /// Hides the base Close. Tracks event "4"; the second argument is "1" only when opened from the
    /// map button ("ClickBtn").
    /// </summary>
    public new void Close()
    {
        if (!_purchasing && this != null && gameObject != null)
        {
            PopupPanelManager.Current.HideValentineSaleMainUI(this, PopupPanelCloseType.Close);
            Tracker.Instance.TrackValentineSalePanel("4", _source == "ClickBtn" ? "1" : "0", GetActivityID());
        }
    }

    public void Purchase()
    {
        if (!_purchasing)
        {
            Tracker.Instance.Track("giftBox", new string[] { "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapID });
            MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.ValentineSaleBox.ToString(), this, MTPurchaseResult.None);
            Tracker.Instance.TrackValentineSalePanel("2", _source == "ClickBtn" ? "1" : "0", GetActivityID());
        }
    }

    public void OnPurchaseStarted(string key)
    {
        // Reacts only to this panel's product id, so other purchases don't swap the buttons.
        if (key == _iapItem.iapID)
        {
            _purchasing = true;
            loadingImage.gameObject.SetActive(true);
            purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        // Buttons are re-enabled whatever the result, undoing the disable done by the purchase
        // button listener.
        if (this != null && gameObject != null && key == _iapItem.iapID)
        {
            _purchasing = false;
            purchaseBtn.enabled = true;
            closeBtn.enabled = true;
            birdBtn.enabled = true;
            infoBtn.enabled = true;
            bird2Btn.enabled = true;
            loadingImage.gameObject.SetActive(false);
            purchaseBtn.gameObject.SetActive(true);
            if (result == MTPurchaseResult.Success)
            {
                // On success the prompt gets PlaySetBirdCutscene as its callback, so the map bird
                // plays after the prompt.
                PopupPanelManager.Current.ShowPurchasePromptBox(
                    new PurchasePromptBoxInfo(result, _iapItem, PlaySetBirdCutscene));
            }
            else
            {
                PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem));
            }
            // Runs after _purchasing is cleared, otherwise Close would be ignored.
            Close();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // All buttons are disabled before starting the purchase, so repeated taps or closing can't
        // interfere while the store responds.
        purchaseBtn.onClick.AddListener(delegate
        {
            purchaseBtn.enabled = false;
            closeBtn.enabled = false;
            birdBtn.enabled = false;
            infoBtn.enabled = false;
            bird2Btn.enabled = false;
            Purchase();
        });
        closeBtn.onClick.AddListener(Close);
        birdBtn.onClick.AddListener(ShowBirdUI);
        infoBtn.onClick.AddListener(ShowBirdUI);
        bird2Btn.onClick.AddListener(ShowBirdUI);
    }

    private void Update()
    {
        if (loadingImage.activeSelf)
        {
            Vector3 angles = loadingImage.transform.localEulerAngles;
            angles.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImage.transform.localEulerAngles = angles;
        }
        // Returns -1 once the sale ends or the gift is bought, which closes the panel; during a
        // purchase Close is ignored, so the panel stays until OnPurchaseFinished.
        int timeLeft = PromotionValentine.Instance.GetCurrentGiftLeftTime();
        if (timeLeft > 0)
        {
            if (_lastTimeLeft != timeLeft)
            {
                textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0,timeLeft));
                _lastTimeLeft = timeLeft;
            }
        }
        else
        {
            Close();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Precondition: panel data is a DiamondPayItem whose iapKey exists in IAPConfig; every
        // purchase callback uses the resulting _iapItem.
        _payItem = _popupPanelAnimInfo.data as DiamondPayItem;
        // Callers pass "ClickBtn" or "AutoPop"; tracking compares against "ClickBtn".
        _source = _popupPanelAnimInfo.trackV4;
        _iapItem = IAPConfig.Current.GetIAPItemByKey(_payItem.iapKey);
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", new string[] { "BoxShow", _source, _iapItem.iapKey, _iapItem.iapID });
        Tracker.Instance.TrackValentineSalePanel("1", _source == "ClickBtn" ? "1" : "0", GetActivityID());
    }

    public override bool CanEscape()
    {
        // Escape closes the panel unless a purchase is running.
        if (!base.CanEscape() || _purchasing)
        {
            return false;
        }
        Close();
        return true;
    }

    private string GetActivityID()
    {
        ValentineSaleActivityController controller = Singleton<ActivityManager>.Instance.GetController<ValentineSaleActivityController>(ActivityType.ValentineSale, false);
        string configId = "0";
        if (controller != null)
        {
            configId = controller.GetConfig().Id.ToString();
        }

        // Tracked as "0" when no controller exists.
        return configId;
    }
    
    private void UpdateView()
    {
        textPrice.text = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);
        textOriginalPrice.text = _payItem.GetOriginalPriceString();
        textOffPrice.arg = _payItem.GetOffStr();

        // Labels are found by fixed child paths and start as "--", so awards missing from the item
        // show a dash.
        Text awardText1 = goldAwardsView.Find("Text").GetComponent<Text>();
        Text awardText2 = propAwardsView.Find("PropItem1/Text").GetComponent<Text>();
        Text awardText3 = propAwardsView.Find("PropItem2/Text").GetComponent<Text>();
        Text awardText4 = propAwardsView.Find("PropItem3/Text").GetComponent<Text>();

        awardText1.text = "--";
        awardText2.text = "--";
        awardText3.text = "--";
        awardText4.text = "--";

        List<SystemAwardItem> awardList = _iapItem.awardItems;
        // Diamonds fill the gold label and start props fill labels by subtype; other types are
        // ignored, and a later item of the same kind overwrites the earlier one.
        foreach (SystemAwardItem item in awardList)
        {
            if (item.type == SysteItemType.Diamond)
            {
                awardText1.text = item.numToString();
            }
            else if (item.type == SysteItemType.StartProp)
            {
                // The type test guards the cast, so a subType of another type is skipped instead
                // of failing.
                if (item.subType is StartPropType && (StartPropType)item.subType == StartPropType.Stripe)
                {
                    awardText2.text = item.numToString();
                }
                else if (item.subType is StartPropType && (StartPropType)item.subType == StartPropType.Square)
                {
                    awardText3.text = item.numToString();
                }
                else if (item.subType is StartPropType && (StartPropType)item.subType == StartPropType.ColorBomb)
                {
                    awardText4.text = item.numToString();
                }
            }
        }
        loadingImage.gameObject.SetActive(false);
        purchaseBtn.gameObject.SetActive(true);
    }

    private void ShowBirdUI()
    {
        // Closes first, then passes "Yes" so the bird panel reopens this sale panel on close and
        // hides its state markers.
        Close();
        if (PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.ShowBirdLoginMainUI(ValentineLoveGiftPanelSource.SalePanel, "Yes");
            Tracker.Instance.TrackValentineSalePanel("3", _source == "ClickBtn" ? "1" : "0", GetActivityID());
        }
    }
    
    /// <summary>
    /// Only acts in the main map scene, reusing the bird controller or creating its prefab, then
    /// plays cutscene 1; always returns false.
    /// </summary>
    private bool PlaySetBirdCutscene(object parameter)
    {
        if (Singleton<GameManager>.Instance.IsActiveMainMapScene())
        {
            if (ValentineSaleMapBirdController.Instance != null)
            {
                ValentineSaleMapBirdController.Instance.gameObject.SetActive(true);
            }
            else
            {
                ValentineSaleMapBirdController.CreatePrefab();
            }

            if (ValentineSaleMapBirdController.Instance != null)
            {
                ValentineSaleMapBirdController.Instance.PlayCutscene(1);
            }
        }

        return false;
    }
}
