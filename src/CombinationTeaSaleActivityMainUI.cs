/*
 * Runs the tea bundle offer panel. OnShowEffectStart reads the DiamondPayItem and tracking source
 * from the panel data, finds the matching IAPItem and fills the view, then logs the show. The
 * purchase callbacks switch between the spinner and the buy button and hold the _purchasing lock,
 * which stops Close and CanEscape. Each Update turns the spinner and prints the time left from
 * PromotionCombinationTeaSale, and it closes the panel when that time is not positive; after a
 * finished purchase the panel shows a result prompt and closes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offer panel for the tea bundle. It is filled from the DiamondPayItem passed as panel data and
/// listens to its own purchase callbacks; its Purchase is in CombinationTeaSaleActivityMainUI.Purchase.cs.
/// </summary>
public partial class CombinationTeaSaleActivityMainUI : PopupPanel, QuabeRex.Purchase.MTPurchaseManagerPurchaseListener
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
    /// <summary>
    /// UpdateView shows one view per non-diamond award, in order, and hides the rest.
    /// </summary>
    public List<SystemAwardItemView> awardItemViews = new List<SystemAwardItemView>();

    /// <summary>
    /// Both are set in OnShowEffectStart; UpdateView and the purchase callbacks read _iapItem with
    /// no null check, so they need that step first.
    /// </summary>
    private DiamondPayItem _payItem;
    private IAPItem _iapItem;

    private string _source;
    /// <summary>
    /// Set from OnPurchaseStarted until OnPurchaseFinished; blocks Close and CanEscape meanwhile.
    /// </summary>
    private bool _purchasing = false;

    #region ### Loading 动画 ###
    /// <summary>
    /// Spinner speed in degrees per second; a 0.05 s frame moves it -10 degrees.
    /// </summary>
    private float _loadingAngleSpeed = -200.0f;
    #endregion

    /// <summary>
    /// -1 never equals a positive time left, so the first Update always writes the text.
    /// </summary>
    private int _lastTimeLeft = -1;

    /// <summary>
    /// Null gives false; otherwise the pay item's own check answers.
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
	/// 点“X”实现关闭面板的功能
	/// </summary>
	public void Close()
	{
		// Unity's overloaded != also treats a destroyed panel as null.
		if (!_purchasing
		 && this != null
		 && this.gameObject != null)
		{
            // 隐藏自己
			PopupPanelManager.Current.HideCombination_Tea_SaleMainUI(this, PopupPanelCloseType.Close);
		}
	}

    public void OnPurchaseStarted(string key)
    {
        // Ignores callbacks for any other IAP id.
        if (key == this._iapItem.iapID)
        {
            this._purchasing = true;
            this.loadingImage.gameObject.SetActive(true);
            this.purchaseBtn.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseFinished(string key, QuabeRex.Purchase.MTPurchaseResult result)
    {
        if (this != null
            && this.gameObject != null
            && key == this._iapItem.iapID)
        {
            // Cleared before Close, which returns without hiding while _purchasing is set.
            this._purchasing = false;
            this.loadingImage.gameObject.SetActive(false);
            this.purchaseBtn.gameObject.SetActive(true);

            // Shown for any result, success or failure.
            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, this._iapItem));

            Close();
        }
    }

	#region ### 生命周期函数 PopupPanel ###
    protected override void Awake()
    {
        base.Awake();

        this.purchaseBtn.onClick.AddListener(Purchase);
        this.closeBtn.onClick.AddListener(Close);
    }

    private void Update()
    {
        #region ### Loading 动画 ###
        // Only animates while the spinner is visible during a purchase.
        if (this.loadingImage.activeSelf)
        {
            Vector3 tempVector = this.loadingImage.transform.localEulerAngles;
            tempVector.z += Time.deltaTime * _loadingAngleSpeed;
            this.loadingImage.transform.localEulerAngles = tempVector;
        }
        #endregion
        // 剩余时间显示
        int timeLeft = PromotionCombinationTeaSale.Instance.GetCurrentGiftLeftTime();

        // A value of -1 (gift bought and cleared, or period not Started) closes the panel; Close
        // is called again each frame and is ignored while a purchase runs.
        if (timeLeft > 0)
        {
            // Avoids rebuilding the text unless the integer value changed.
            if (_lastTimeLeft != timeLeft)
            {
                this.textTimeLeft.text = UserInfo.FormatUnlimitedTime(Mathf.Max(0, timeLeft));

                _lastTimeLeft = timeLeft;
            }
        }
        else
        {
            Close();
        }
    }

    /// <summary>
	/// 需要重載的方法：显示效果了开始
	/// </summary>
	protected override void OnShowEffectStart()
	{
        base.OnShowEffectStart();

        // The panel data must be a DiamondPayItem, since its iapKey is read on the next lines.
        _payItem = _popupPanelAnimInfo.data as DiamondPayItem;
        _source = _popupPanelAnimInfo.trackV4;

        this._iapItem = IAPConfig.Current.GetIAPItemByKey(this._payItem.iapKey);
        this._purchasing = false;

        UpdateView();


        Tracker.Instance.Track("giftBox",
						"BoxShow",
				        _source,
						_iapItem.iapKey,
						_iapItem.iapID); 
        
	}

	/// <summary>
	/// 处理ESC快捷键，需返回是否处理成功
	/// </summary>
	public override bool CanEscape()
	{
		// Returns false while buying or when the base refuses; otherwise closes and reports the
		// key handled.
		if (!base.CanEscape()
		 || _purchasing)
		{
			return false;
		}

		Close();

		return true;
	}
	#endregion

	private void UpdateView()
	{
	    // 标题
	    ActivityConfig config = QuabeRex.Singleton<ActivityManager>.Instance.GetConfig(ActivityType.Combination_Tea_Sale);
	    // With no config the title text stays as it was.
	    if (config != null)
	    {
	        this.textTitle.text = LangConfig.Current.GetLangByKey(config.PromotionSaleTitleKey);
	    }

        // 价格
        this.textPrice.text = QuabeRex.Purchase.MTPurchaseManager.Instance.PriceStringOfItem(this._iapItem.iapID);

        // 原价
        this.textOriginalPrice.text = this._payItem.GetOriginalPriceString();

        // OFF 折扣文本
        this.textOffPrice.arg = this._payItem.GetOffStr();

        List<SystemAwardItem> awardItems = this._iapItem.awardItems;
        // 显示奖励
        int index = 0;
        for (int i = 0; i < awardItems.Count; i++)
        {
            var item = awardItems[i];
            // Diamonds fill the gold text; with several diamond awards, the last wins.
            if (item.type == SysteItemType.Diamond)
            {
                this.textAwardGold.text = item.numToString();
            }
            else if (index < this.awardItemViews.Count)
            {
                this.awardItemViews[index].UpdateView(item);
                this.awardItemViews[index].gameObject.SetActive(true);

                Image image = this.awardItemViews[index].transform.GetComponentInChildren<Image>();
                if (image != null)
                {
                    // 105 x 80 for UnlimitEnergy icons, 105 x 123 for all other awards.
                    image.rectTransform.sizeDelta = (item.type == SysteItemType.UnlimitEnergy) ? new Vector2(105, 80) : new Vector2(105, 123);
                }

                index++;
            }
        }

        // Example: awards A, Diamond, B, C with two views show A and B, drop C, and hide nothing.
        for (int i = index; i < this.awardItemViews.Count; i++)
        {
            this.awardItemViews[i].gameObject.SetActive(false);
        }

        // Back to the idle state: spinner hidden, buy button shown.
        this.loadingImage.gameObject.SetActive(false);
        this.purchaseBtn.gameObject.SetActive(true);
    }
}
