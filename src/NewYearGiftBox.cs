/*
 * Shows a New Year gift purchase box. On show it takes the pay item from the panel data, looks up
 * its IAP item, fills in prices and three prize counts, and tracks the display. Purchase starts a
 * store purchase with the box as listener. OnPurchaseStarted swaps the buy button for a spinning
 * loader and blocks Close, and OnPurchaseFinished restores them, shows the result prompt and
 * closes. Update spins the loader and closes the box when the gift's time runs out.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using QuabeRex;
using System.Collections.Generic;
using QuabeRex.Purchase;

public class NewYearGiftBox : PopupPanel, MTPurchaseManagerPurchaseListener
{
    [SerializeField]
    private Transform _awardsView = null;
    [SerializeField]
    private Button _purchaseButton = null;
    [SerializeField]
    private Button _closeButton = null;
    [SerializeField]
    private GameObject _loadingImage = null;
    [SerializeField]
    private float _loadingAngleSpeed = 0;
    [SerializeField]
    private Text _textPrice = null;
    [SerializeField]
    private Text _textOriginalPrice = null;
    [SerializeField]
    private UITextLanguage _textOffPrice = null;
    [SerializeField]
    private Text _textTimeLeft = null;
    public static bool PriceAvailable(DiamondPayItem payItem)
    {
        if (payItem != null)
            return payItem.PriceAvailable();
        return false;
    }

    private DiamondPayItem _payItem = null;
    private IAPItem _iapItem = null;
    private string _source = null;
    /// <summary>
    /// Set from OnPurchaseStarted until OnPurchaseFinished; while true, Close and Purchase do
    /// nothing.
    /// </summary>
    private bool _purchasing = false;
    /// <summary>
    /// Starts at -1 so that the first Update writes the countdown.
    /// </summary>
    private int _lastTimeLeft = -1;

    protected override void Awake()
    {
        base.Awake();
        _purchaseButton.onClick.AddListener(Purchase);
        _closeButton.onClick.AddListener(Close);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The panel data must be a DiamondPayItem, because its iapKey is read right after this
        // line.
        _payItem = _popupPanelAnimInfo.data as DiamondPayItem;
        _source = _popupPanelAnimInfo.trackV4;
        _iapItem = IAPConfig.Current.GetIAPItemByKey(_payItem.iapKey);
        _purchasing = false;
        UpdateView();
        Tracker.Instance.Track("giftBox", "BoxShow", _source, _iapItem.iapKey, _iapItem.iapID);
    }

    private void UpdateView()
    {
        // Price
        _textPrice.text = MTPurchaseManager.Instance.PriceStringOfItem(_iapItem.iapID);
        // Original
        _textOriginalPrice.text = _payItem.GetOriginalPriceString();
        // Off
        double originalPrice = _payItem.GetOriginalPriceDouble();
        double realPrice = MTPurchaseManager.Instance.PriceDoubleOfItem(_iapItem.iapID);
        _textOffPrice.arg = _payItem.GetOffStr();
        // Prize
        Text coin3000Text = _awardsView.Find("3000Coin").GetComponent<Text>();
        Text hour1Text = _awardsView.Find("1Hour").GetComponent<Text>();
        Text spoonX6Text = _awardsView.Find("X6").GetComponent<Text>();
        // Each prize starts as "--", so a type absent from the IAP item shows a dash; if two items
        // share a type, the later one wins.
        coin3000Text.text = "--";
        hour1Text.text = "--";
        spoonX6Text.text = "--";
        List<SystemAwardItem> prizes = _iapItem.awardItems;
        for (int i = 0; i < prizes.Count; i++)
        {
            SystemAwardItem prize = prizes[i];
            if (prize.type == SysteItemType.Diamond)
                coin3000Text.text = prize.numToString();
            else if (prize.type == SysteItemType.UnlimitEnergy)
                hour1Text.text = prize.numToString();
            else if (prize.type == SysteItemType.Prop && prize.subType is PropsType && (PropsType)prize.subType == PropsType.Spoon)
                spoonX6Text.text = prize.numToString();
        }
        // Loading image
        _loadingImage.gameObject.SetActive(false);
        _purchaseButton.gameObject.SetActive(true);
    }

    private void Update()
    {
        // Loading image
        if (_loadingImage.activeSelf)
        {
            Vector3 angle = _loadingImage.transform.localEulerAngles;
            // The speed is in degrees per second scaled by frame time; a speed of 360 turns the
            // loader once per second.
            angle.z += Time.deltaTime * _loadingAngleSpeed;
            _loadingImage.transform.localEulerAngles = angle;
        }
        // Time Count Down
        int timeLeft = PromotionNewYear.Instance.GetCurrentGiftLeftTime();
        // Once the time reaches zero the box closes, but Close waits while a purchase is in
        // progress.
        if (timeLeft > 0)
        {            
            if (_lastTimeLeft != timeLeft)
            {
                _textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));
                _lastTimeLeft = timeLeft;
            }            
        }
        else
            Close();
    }

    public void Close()
    {
        // The this check relies on Unity's destroyed-object comparison, so calls after destruction
        // do nothing.
        if (!_purchasing && this != null && gameObject != null)
            PopupPanelManager.Current.HideNewYearGiftBox(this, PopupPanelCloseType.Close );
    }

    public void Purchase()
    {
        if (!_purchasing)
        {
            Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey,_iapItem.iapID);
            MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.NewYearGiftBox.ToString(), this);
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;
        Close();
        return true;
    }

    public void OnPurchaseStarted(string key)
    {
        if (key == _iapItem.iapID)
        {
            // Set only when the store reports a start for this box's product; other product IDs
            // are ignored.
            _purchasing = true;
            _loadingImage.gameObject.SetActive(true);
            _purchaseButton.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        if (this != null && gameObject != null && key == _iapItem.iapID)
        {
            // The flag is cleared before Close, so the box can close after the result prompt is
            // shown.
            _purchasing = false;
            _loadingImage.gameObject.SetActive(false);
            _purchaseButton.gameObject.SetActive(true);
            PurchasePromptBoxInfo promptBoxInfo = new PurchasePromptBoxInfo(result, _iapItem);
            PopupPanelManager.Current.ShowPurchasePromptBox(promptBoxInfo);
            Close();
        }
    }
}
