/*
 * Piggy-bank popup for the SaveMoney daily activity. On show it fills in the saved money,
 * countdown, price, progress bar, description, button style and pig pose from the activity
 * controller. On hide it drops its activity-close subscription. Buy first asks the controller to
 * break the pot; the first callback then starts the store purchase with this panel as listener.
 * OnPurchaseStarted and OnPurchaseFinished toggle the loading spinners and button interactivity.
 * While isBuying is set, Close and repeated Buy calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex;
using QuabeRex.Purchase;

public class SaveMoneyActivityBox : PopupPanel, MTPurchaseManagerPurchaseListener
{
	public const string LANGUAGE_KEY_DESC1 = "DailyEvent_SaveMoney_Content1";
	public const string LANGUAGE_KEY_DESC2 = "DailyEvent_SaveMoney_Content2";

	public const string PIG_ANIM_STILL_1 = "still_1";
	public const string PIG_ANIM_STILL_2 = "still_2";
	public const string PIG_ANIM_STILL_3 = "still_3";
	public const string PIG_ANIM_STILL_4 = "still_4";
	public const string PIG_ANIM_STILL_5 = "still_5";

	[SerializeField] private Text _time;
	[SerializeField] private Text _desc;

	// Blue Buy Button
	[SerializeField] private GameObject _buyBlue;
	[SerializeField] private Text _buyBlueText;
	[SerializeField] private Transform _buyBlueLoading;

	// Normal Buy Button
	[SerializeField] private GameObject _buyNormal;
	[SerializeField] private Text _buyNormalText;
	[SerializeField] private Transform _buyNormalLoading;

	[SerializeField] private SkeletonGraphic _pigAnim;
	[SerializeField] private GameObject _fullTip;
	[SerializeField] private GameObject _moneyTip;
	[SerializeField] private Text _moneyNum;

	// Progress Bar
	[SerializeField] private GameObject _progressObj;
	[SerializeField] private Image _progressBar;
	/// <summary>
	/// The tip's anchored y is this value times progress, so it reaches this height at full
	/// progress.
	/// </summary>
	[SerializeField] private float _moneyTipYMax = 370;

	// Loading rotation speed
	public Vector3 loadingRotateSpeed = new Vector3(0.0f, 0.0f, 360.0f);

	/// <summary>
	/// Read from the panel data on show. It picks the tracking source argument: 0 when auto-shown,
	/// 1 otherwise.
	/// </summary>
	private bool isAutoShow;
	private IAPItem _iapItem;
	/// <summary>
	/// Set from Buy until a BreakSavePot failure callback runs or the purchase finishes. While it
	/// is set, Close and Buy return at once.
	/// </summary>
	private bool isBuying = false;
	/// <summary>
	/// Starts at -1 so the first Update always writes the time text.
	/// </summary>
	private double _lastTimeLeft = -1;

	#region Utilities

	private void UpdateMoneyProgress()
	{
		// The money ratio is capped at 1. For example, money at half of MONEY_FULL gives a
		// half-filled bar and puts the tip at 185 with the default _moneyTipYMax of 370.
		float progress = Mathf.Min(1, (float)controller.GetMoney() / SaveMoneyActivityController.MONEY_FULL);
		_progressBar.fillAmount = progress;

		RectTransform tipTran = _moneyTip.GetComponent<RectTransform>();
		tipTran.anchoredPosition = new Vector2(tipTran.anchoredPosition.x, this._moneyTipYMax * progress);
	}

	/// <summary>
	/// Looked up from ActivityManager on every access rather than cached; it can be null.
	/// </summary>
	private SaveMoneyActivityController controller
	{
		get
		{
			return Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney, false);
		}
	}

	private SaveMoneyActivityUserModel activityUserModel
	{
		get
		{
			// Casts the base controller's user model. This needs the controller to exist.
			return (SaveMoneyActivityUserModel)Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_SaveMoney, false).GetUserModel();
		}
	}

	#endregion

	#region implemented abstract members of UnityViewControllerBase

	protected override void OnShowEffectStart ()
	{
		base.OnShowEffectStart ();
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", this.OnActivityClosed);
		// The panel data must be a boxed bool, because the unboxing cast throws on anything else.
		// The event is registered before the null-controller return, so the unregister in
		// OnHideEffectStart stays balanced.
		isAutoShow = (bool)_popupPanelAnimInfo.data;
		if (controller == null)
		{
			return;
		}

		_iapItem = IAPConfig.Current.GetIAPItemByKey(SaveMoneyActivityController.IAP_KEY);

		// List money value
		_moneyNum.text = controller.GetMoney().ToString();
		// List time
		_time.text = UserInfo.FormatUnlimitedTime((int)activityUserModel.timeLeft);

		// Buy button price
		this._buyNormalText.text = MTPurchaseManager.Instance.PriceStringOfItem(this._iapItem.iapID);
		this._buyBlueText.text = MTPurchaseManager.Instance.PriceStringOfItem(this._iapItem.iapID);

		UpdateMoneyProgress();



		// Full shows the normal button, the full tip and the second description. The partial state
		// shows the normal button without the tip. Any other state shows the blue button. Every
		// non-Full state uses the first description.
		SaveMoneyState state = controller.GetSaveMoneyState();
		// Only Full doesn't allow to receive
		if (state == SaveMoneyState.Full)
		{
			// Full
			this._desc.text = LangConfig.Current.GetLangByKey(LANGUAGE_KEY_DESC2);
			this._buyNormal.SetActive(true);
			this._buyBlue.SetActive(false);
			this._fullTip.SetActive(true);
		}
		else if(state == SaveMoneyState.ReceiveMininumButNotFull)
		{
			// ReceiveMininumButNotFull
			this._desc.text = LangConfig.Current.GetLangByKey(LANGUAGE_KEY_DESC1);
			this._buyNormal.SetActive(true);
			this._buyBlue.SetActive(false);
			this._fullTip.SetActive(false);
		}
		else
		{
			// ReceiveAllMoney
			this._desc.text = LangConfig.Current.GetLangByKey(LANGUAGE_KEY_DESC1);
			this._buyNormal.SetActive(false);
			this._buyBlue.SetActive(true);
			this._fullTip.SetActive(false);
		}

		// The first pose is used for state1 and for any pig state not listed below.
		string pigFillPostureAnim = PIG_ANIM_STILL_1;
		switch (controller.GetSaveMoneyPigState()) 
		{
		case SaveMoneyPigState.state5:
			pigFillPostureAnim = PIG_ANIM_STILL_5;
			break;
		case SaveMoneyPigState.state4:
			pigFillPostureAnim = PIG_ANIM_STILL_4;
			break;
		case SaveMoneyPigState.state3:
			pigFillPostureAnim = PIG_ANIM_STILL_3;
			break;
		case SaveMoneyPigState.state2:
			pigFillPostureAnim = PIG_ANIM_STILL_2;
			break;
		}
		// Plays the pose on track 0 without looping.
		this._pigAnim.AnimationState.SetAnimation(0, pigFillPostureAnim, false);


    	
	}

	protected override void OnHideEffectStart ()
	{
		EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", this.OnActivityClosed);
		base.OnHideEffectStart ();
	}

	private void Update()
	{
		// Formats the time text only when the model's value changes.
		if (_lastTimeLeft != activityUserModel.timeLeft) 
		{
			_time.text = UserInfo.FormatUnlimitedTime((int)activityUserModel.timeLeft);
			_lastTimeLeft = activityUserModel.timeLeft;
		}

		// Loading DECREASING animation
		if (this._buyNormalLoading != null && this._buyNormalLoading.gameObject.activeSelf)
		{
			this._buyNormalLoading.Rotate(-Time.deltaTime * this.loadingRotateSpeed);
		}
		if (this._buyBlueLoading != null && this._buyBlueLoading.gameObject.activeSelf)
		{
			this._buyBlueLoading.Rotate(-Time.deltaTime * this.loadingRotateSpeed);
		}
	}

	#endregion

	private void OnActivityClosed(ActivityType type)
	{
		// Other activities are ignored. Hiding is skipped when the panel is inactive or already
		// hiding, so it is not requested twice.
		if (type == ActivityType.DailyEvent_SaveMoney && base.gameObject.activeInHierarchy && !this.IsHiding())
		{
			PopupPanelManager.Current.HideSaveMoneyActivityBox(this);
		}
	}

	public void Close()
	{
		if (isBuying)
		{
			return;
		}

		Tracker.Instance.TrackPiggyBankPanel(2, isAutoShow ? 0 : 1);
		PopupPanelManager.Current.HideSaveMoneyActivityBox(this);
	}

	/// Buy button
	///
	public void Buy()
	{
		if (isBuying)
		{
			return;
		}

		isBuying = true;

		Tracker.Instance.TrackPiggyBankPanel(1, isAutoShow ? 0 : 1);
		// The first callback starts the store purchase. The other two only clear isBuying, which
		// allows a new attempt.
		controller.BreakSavePot(1,
		() =>
		{
			MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.SaveMoneyActivityBox.ToString(), this, MTPurchaseResult.None);
		}, 
		() =>
		{
			isBuying = false;
		}, 
		() =>
		{
			isBuying = false;
		});
	}

	private void SetButtonInteractable(bool interactable)
	{
		// Collected on every call, so buttons present at that moment are all covered.
		HighLightButton[] btns = GetComponentsInChildren<HighLightButton>();
		if (btns != null)
		{
			for (int i = 0; i < btns.Length; i++) 
			{
				btns[i].interactable = interactable;
			}
		}
	}

	public void OnPurchaseStarted(string key) 
	{
		// Ignores purchase events for other items, and all events while _iapItem is unset.
		if (this._iapItem == null || this._iapItem.iapID != key)
		{
			return;
		}

		this.isBuying = true;

		if (this._buyNormal.activeSelf)
		{
			this._buyNormalText.gameObject.SetActive(false);
			this._buyNormalLoading.gameObject.SetActive(true);
		}
		if (this._buyBlue.activeSelf) 
		{
			this._buyBlueText.gameObject.SetActive(false);
			this._buyBlueLoading.gameObject.SetActive(true);
		}

		this.SetButtonInteractable(false);
	}

	public void OnPurchaseFinished(string key, MTPurchaseResult result) 
	{
		if (this._iapItem == null || this._iapItem.iapID != key)
		{
			return;
		}

		this.isBuying = false;

		if (this._buyNormal.activeSelf)
		{
			this._buyNormalText.gameObject.SetActive(true);
			this._buyNormalLoading.gameObject.SetActive(false);
		}
		if (this._buyBlue.activeSelf) 
		{
			this._buyBlueText.gameObject.SetActive(true);
			this._buyBlueLoading.gameObject.SetActive(false);
		}

		this.SetButtonInteractable(true);

		// Show information box for successful/failed/cancel result
		PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapItem.iapID, null, null));

		// Closes on any result other than Cancel or Failed, after the prompt box is shown.
		// isBuying was already cleared, so Close does not return early.
		if (result != MTPurchaseResult.Cancel && result != MTPurchaseResult.Failed)
		{
			Close();
		}
	}
	
	public override bool CanEscape()
	{
		// When the base allows escape, the panel calls Close and reports the escape as handled.
		// Close still does nothing while a purchase is running.
		if (!base.CanEscape())
		{
			return false;
		}
		
		Close();
		return true;
	}
}
