/*
 * Shows the Christmas sale popup with four gifts bought in sequence. The first and fourth are
 * requested with isFree set, the second and third are paid, and the fourth can be taken only after
 * the first three, otherwise its button opens a skin preview. On showing, RefreshView loads each
 * gift's IAP item and purchase state from the promotion, closing the panel once the fourth is
 * bought. UpdateView then sets buttons, prices and animations. A purchase stores the chosen slot
 * in _currentIndex, and the purchase callbacks match their key against that slot's IAP ID to
 * toggle the _purchasing lock and the spinner.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using QuabeRex.Purchase;
public class ChristmasSaleActivityMainUI : PopupPanel, MTPurchaseManagerPurchaseListener
{
	public Button closeBtn;
    public Button firstPayBtn;
    public GameObject firstPayObj;
    public GameObject firstAlreadyPayObj;
	public Button secondPayBtn;
    public GameObject secondPayObj;
    public GameObject secondAlreadyPayObj;
    public Text secondCurPriceText;
    public Text secondOriginPriceText;
    public UITextLanguage secondPriceOff;
	public Button thirdPayBtn;
	public GameObject thirdPayObj;
	public GameObject thirdAlreadyPayObj;
	public Text thirdCurPriceText;
	public Text thirdOriginPriceText;
	public UITextLanguage thirdPriceOff;
	public Button fourthPayBtn;
	public Spine.Unity.SkeletonGraphic fourthPaySpine;
	public Spine.Unity.SkeletonGraphic progressSpine;
    public Button preViewBtn;
	/// <summary>
	/// Countdown label refreshed every frame in Update; leaving it null skips the countdown.
	/// </summary>
	public Text _leftTimeText;
	/// <summary>
	/// Spinner placed over the slot being bought; while it is active, Update rotates it.
	/// </summary>
	public GameObject loadingImg;

    private DiamondPayItem _firstPayItem;
    private IAPItem _firstIapItem;
    /// <summary>
    /// The three "is purchased" flags for the first to third gifts are true for any purchase state
    /// other than 0 in the promotion model; they decide whether the fourth gift can be taken and
    /// which progress animation plays.
    /// </summary>
    private bool _isFirstPurchase;
    private DiamondPayItem _secondPayItem;
    private IAPItem _secondIapItem;
    private bool _isSecondPurchase;
	private DiamondPayItem _thirdPayItem;
	private IAPItem _thirdIapItem;
	private bool _isThirdPurchase;
	private DiamondPayItem _fourthPayItem;
	private IAPItem _fourthIapItem;
    private bool _isFourthPurchase;

	/// <summary>
	/// Slot 1-4 of the gift being bought. GetCurPurchaseItem falls back to the first gift for any
	/// other value, and SyncLoadingImgPos leaves the spinner where it was.
	/// </summary>
	private int _currentIndex = 1;
    private string _source;
    /// <summary>
    /// Set when the current slot's purchase starts and cleared when it finishes or the view is
    /// redrawn; while it is set, pay buttons and Close do nothing.
    /// </summary>
    private bool _purchasing;
    /// <summary>
    /// Spinner rotation in degrees per second; the negative value turns it clockwise.
    /// </summary>
    private float _loadingAngleSpeed = -200;

    public static bool PriceAvailable(DiamondPayItem payItem)
    {
		if (payItem != null)
		{
			return payItem.PriceAvailable();
		}
		
		return false;
	}

    /// <summary>
    /// Ignored while a purchase is running or the panel is animating in or out. Otherwise it
    /// records a tracking event with the slot index and asks the purchase manager to buy the item,
    /// with this panel as listener. isFree only changes the result value passed along: Succ instead
    /// of None.
    /// </summary>
    public void Purchase(IAPItem itemValue, bool isFree)
    {
        if (_purchasing || IsShowingOrHiding())
        {
            return;
        }

		Tracker.Instance.TrackChristmasSaleBox("2", _source, _currentIndex.ToString());

        if (isFree)
        {
            MTPurchaseManager.Instance.PurchaseItem(itemValue.iapID, PaySourceVia.ChristmasSaleBox.ToString(), this, MTPurchaseResult.Succ);
        }
        else
        {
            MTPurchaseManager.Instance.PurchaseItem(itemValue.iapID, PaySourceVia.ChristmasSaleBox.ToString(), this, MTPurchaseResult.None);
        }
    }

    public void OnPurchaseStarted(string key)
    {
        // The manager reports purchases by key; only the key matching the current slot's IAP ID
        // locks the panel and shows the spinner at that slot.
        if (key == GetCurPurchaseItem().iapID)
        {
            _purchasing = true;
            SyncLoadingImgPos();
        }
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
        // A destroyed Unity object compares equal to null, so a callback that arrives after the
        // panel is gone returns here.
        if (this == null || gameObject == null)
        {
            return;
        }
        
        if (key == GetCurPurchaseItem().iapID)
        {
            // _purchasing is cleared before Close, because Close returns early while it is set.
            _purchasing = false;
            loadingImg.SetActive(false);
            PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, GetCurPurchaseItem(), null, null));
            Close();
        }
    }

    public void Close()
    {
		if (_purchasing)
        {
            return;
        }
        
        if (this == null || gameObject == null)
        {
            return;
        }
		
        Tracker.Instance.TrackChristmasSaleBox("4", _source, string.Empty);
		PopupPanelManager.Current.HideChristmasSaleMainUI(this, PopupPanelCloseType.Close);
	}

	protected override void Awake()
	{
        base.Awake();
        closeBtn.onClick.AddListener(Close);
		// Each pay button sets _currentIndex before calling Purchase, because the purchase
		// callbacks find the item through that index.
		firstPayBtn.onClick.AddListener(() => {
            if (_purchasing)
            {
                return ;
            }
			_currentIndex = 1;
            Purchase(_firstIapItem,true);
        });
        secondPayBtn.onClick.AddListener(() => {
            if (_purchasing)
            {
                return ;
            }
			_currentIndex = 2;
            Purchase(_secondIapItem,false);
        });
		thirdPayBtn.onClick.AddListener(() => {
			if (_purchasing)
			{
				return ;
			}
			_currentIndex = 3;
			Purchase(_thirdIapItem,false);
		});
		fourthPayBtn.onClick.AddListener(() => {
			if (_purchasing)
			{
				return ;
			}
			// The fourth gift can be bought only once the three earlier gifts are bought; before
			// that its button opens the skin preview.
			if(_isFirstPurchase&&_isSecondPurchase&&_isThirdPurchase)
			{
				_currentIndex = 4;
				Purchase(_fourthIapItem,true);
			}else
			{
				OnClickPreview();
			}

		});
		preViewBtn.onClick.AddListener(() => {
			OnClickPreview();
        });
        // Removed again in OnDestroy; any purchase state change reported by the promotion redraws
        // the panel.
        QuabeRex.EventManager.RegisterEvent("PromotionChristmas.PurchaseStateChanged", RefreshView);
	}

    /// <summary>
    /// Collects the subtypes of every skin award in the fourth gift and starts a skin preview,
    /// hiding this panel with the Goto close type. The callback handed to the preview builds the
    /// same gift list as the map button's click (unbought earlier gifts, then the fourth) and
    /// reopens the popup if the promotion can still show.
    /// </summary>
    void OnClickPreview()
	{
		Tracker.Instance.TrackChristmasSaleBox("3", _source, "4");
		List<string> skinList = new List<string>();
		for (int i = 0; i < _fourthIapItem.awardItems.Count; i++) {
			if(_fourthIapItem.awardItems[i].type == SysteItemType.Skin)
			{
				skinList.Add(_fourthIapItem.awardItems[i].subType.ToString());
			}
		}
        bool showSkinPreview = HopEnvController.Current.StartPreviewSkins(true, skinList, () => {

            List<DiamondPayItem> _payItems = new List<DiamondPayItem>();
            if (PromotionChristmas.Instance != null && PromotionChristmas.Instance.CanShow)
            {
                if (PromotionChristmas.Instance.GetModel().firstGiftPurchaseState == 0)
                {
                    _payItems.Add(PromotionChristmas.Instance.GetInnerFirstPay());
                }
                if (PromotionChristmas.Instance.GetModel().secondGiftPurchaseState == 0)
                {
                    _payItems.Add(PromotionChristmas.Instance.GetInnerSecondPay());
                }
                if (PromotionChristmas.Instance.GetModel().thirdGiftPurchaseState == 0)
                {
                    _payItems.Add(PromotionChristmas.Instance.GetInnerThirdPay());
                }
                _payItems.Add(PromotionChristmas.Instance.GetInnerFourthPay());
                PopupPanelManager.Current.ShowChristmasSaleMainUI(_payItems, 1, false);
            }

		},"ChristmasSale");
		PopupPanelManager.Current.HideChristmasSaleMainUI(this, PopupPanelCloseType.Goto);
	}
	/// <summary>
	/// Rotates the spinner while it is visible and reads the remaining gift time every frame,
	/// clamping negative values to 0 before formatting.
	/// </summary>
	private void Update()
	{
		if(loadingImg.activeSelf)
		{
            Vector3 angle = loadingImg.transform.localEulerAngles;
            angle.z += Time.deltaTime * _loadingAngleSpeed;
            loadingImg.transform.localEulerAngles = angle;
		}
        if (_leftTimeText != null)
        {
			int leftTime = PromotionChristmas.Instance.GetGiftLeftTime();
			leftTime = Mathf.Max(0, leftTime);
			_leftTimeText.text = UserInfo.FormatUnlimitedTime(leftTime);
        }
	}
	protected override void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent("PromotionChristmas.PurchaseStateChanged", RefreshView);
    }

    /// <summary>
    /// Closes at once if the promotion instance is missing; otherwise resets the slot to 1 and
    /// takes the tracking source from the show info before redrawing.
    /// </summary>
    protected override void OnShowEffectStart()
    {
		base.OnShowEffectStart();
        if (PromotionChristmas.Instance == null)
        {
            Close();
            return;
        }
        
		_currentIndex = 1;
        _source = _popupPanelAnimInfo.trackV4;
		RefreshView();

		Tracker.Instance.TrackChristmasSaleBox("1", _source, string.Empty);
    }

	/// <summary>
	/// Counts the earlier gifts bought (0-3) and compares it with lastPurchasedNum stored on the
	/// model, so each progress step animates only once. Example: with lastPurchasedNum 1 and two
	/// gifts bought, it plays "1_2", then loops "still_2" and stores 2; reopening later just loops
	/// "still_2".
	/// </summary>
	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
		int lastIndex = 0;
		if(_isFirstPurchase)
		{
			lastIndex++;
		}
		if(_isSecondPurchase)
		{
			lastIndex++;
		}
		if(_isThirdPurchase)
		{
			lastIndex++;
		}
		fourthPayBtn.enabled = true;
		// The fourth gift plays "strike_1" once and then loops "still_2" only when the count
		// reaches 3 for the first time. This test must run before lastPurchasedNum is updated
		// below.
		if(PromotionChristmas.Instance.GetModel().lastPurchasedNum!=3&&lastIndex==3)
		{
			fourthPaySpine.AnimationState.Data.DefaultMix = 0;
			fourthPaySpine.AnimationState.SetAnimation(0,"strike_1",false);
			fourthPaySpine.AnimationState.Data.DefaultMix = 0;
			fourthPaySpine.AnimationState.AddAnimation(0,"still_2",true,0f);
		}
		if(lastIndex>0&&lastIndex>PromotionChristmas.Instance.GetModel().lastPurchasedNum)
		{
			progressSpine.AnimationState.Data.DefaultMix = 0;
			progressSpine.AnimationState.SetAnimation(0,(lastIndex-1)+"_"+lastIndex,false);
			progressSpine.AnimationState.Data.DefaultMix = 0;
			progressSpine.AnimationState.AddAnimation(0,"still_"+lastIndex,true,0f);
			PromotionChristmas.Instance.GetModel().lastPurchasedNum = lastIndex;
		}else
		{
			progressSpine.AnimationState.Data.DefaultMix = 0;
			progressSpine.AnimationState.SetAnimation(0,"still_"+lastIndex,true);  
		}
	}
    
	public override bool CanEscape()
	{
        // Escape closes the panel here and reports it handled, unless the base class refuses.
        if (!base.CanEscape())
        {
            return false;
        }
        
		Close();
		
		return true;
	}
	
	//Private
	private void RefreshView()
    {
		// Reloads the gift data and closes the panel once the fourth gift is bought; otherwise
		// redraws it.
		InitGift();
        if (_isFourthPurchase)
        {
            Close();
            return;  
        }
        UpdateView();
	}

	/// <summary>
	/// For each of the four gifts, takes the promotion's pay item, finds its IAPItem by iapKey and
	/// sets the bought flag. A key missing from IAPConfig leaves that IAP item null.
	/// </summary>
	private void InitGift()
	{

		_firstPayItem = PromotionChristmas.Instance.FirstGift;
        _firstIapItem = IAPConfig.Current.GetIAPItemByKey(_firstPayItem.iapKey);
        if (PromotionChristmas.Instance.GetModel().firstGiftPurchaseState == 0)
		{
			_isFirstPurchase = false;
		}else
		{
			_isFirstPurchase = true;
		}

		_secondPayItem = PromotionChristmas.Instance.SecondGift;
		_secondIapItem = IAPConfig.Current.GetIAPItemByKey(_secondPayItem.iapKey);
        if (PromotionChristmas.Instance.GetModel().secondGiftPurchaseState == 0)
		{
			_isSecondPurchase = false;
		}else
		{
			_isSecondPurchase = true;
		}

		_thirdPayItem = PromotionChristmas.Instance.ThirdGift;
		_thirdIapItem = IAPConfig.Current.GetIAPItemByKey(_thirdPayItem.iapKey);
        if (PromotionChristmas.Instance.GetModel().thirdGiftPurchaseState == 0)
		{
			_isThirdPurchase = false;
		}else
		{
			_isThirdPurchase = true;
		}

         _fourthPayItem = PromotionChristmas.Instance.FourthGift;
         _fourthIapItem = IAPConfig.Current.GetIAPItemByKey(_fourthPayItem.iapKey);
        if (PromotionChristmas.Instance.GetModel().fourthGiftPurchaseState == 0)
        {
	    	_isFourthPurchase = false;
	    }else
	    {
		    _isFourthPurchase = true;
	    }

	}

    private void UpdateView()
    {
		// Hides the spinner and clears _purchasing, so a redraw after a purchase unlocks the
		// buttons again.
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
        string priceStr = MTPurchaseManager.Instance.PriceStringOfItem(_secondIapItem.iapID);
		secondCurPriceText.text = priceStr;
		string originPriceStr = _secondPayItem.GetOriginalPriceString();
		// When the item has no original price, the current store price is shown instead, so the
		// original-price label is never left empty.
		originPriceStr = (string.IsNullOrEmpty(originPriceStr) ? priceStr : originPriceStr);
		secondOriginPriceText.text = originPriceStr;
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
		
		string thirdPriceStr = MTPurchaseManager.Instance.PriceStringOfItem(_thirdIapItem.iapID);
		thirdCurPriceText.text = thirdPriceStr;
		string thirdOriginPriceStr = _thirdPayItem.GetOriginalPriceString();
		thirdOriginPriceStr = (string.IsNullOrEmpty(thirdOriginPriceStr) ? thirdPriceStr : thirdOriginPriceStr);
		thirdOriginPriceText.text = thirdOriginPriceStr;
		thirdPriceOff.arg = _thirdPayItem.GetOffStr();

		// Starts from the stored lastPurchasedNum rather than the current count; OnShowEffectDone
		// then animates forward to the current count.
		progressSpine.AnimationState.Data.DefaultMix = 0;
		progressSpine.AnimationState.SetAnimation(0,"still_"+PromotionChristmas.Instance.GetModel().lastPurchasedNum,true);
		fourthPaySpine.AnimationState.Data.DefaultMix = 0;
		if(PromotionChristmas.Instance.GetModel().lastPurchasedNum == 3)
		{
			fourthPaySpine.AnimationState.SetAnimation(0,"still_2",true);
		}else
		{
			fourthPaySpine.AnimationState.SetAnimation(0,"still_1",true);
		}

    }

    IAPItem GetCurPurchaseItem()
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
		}else if (_currentIndex == 4)	
		{
            return _fourthIapItem;
		}
        
        // Any index outside 1-4 falls back to the first gift.
        return _firstIapItem;
    }

    /// <summary>
    /// Moves the spinner to a fixed anchored position for each slot and then shows it; for an index
    /// outside 1-4 the position is not changed.
    /// </summary>
    void SyncLoadingImgPos()
    {
        if (_currentIndex == 1)
        {
            loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-671, -310);
        }
		else if (_currentIndex == 2)
        {
            loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-276, -310); 
		}else if (_currentIndex == 3)
		{
			loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(135, -310);
		}else if (_currentIndex == 4)
		{
			loadingImg.GetComponent<RectTransform>().anchoredPosition = new Vector2(642, -310);
		}
        loadingImg.SetActive(true);
    }
	
}
