/*
 * Tracks the New Year sale promotion as a lazily created singleton. It caches the activity
 * controller, the user model and the gift pay item, derives the pre-open, open and showable states
 * from ActivityManager, and broadcasts EVENT_STATE_CHANGED. Init must run first: it loads the
 * cached data and subscribes to the activity pre-start, activity close and purchase-result events.
 * CheckToOpen then reloads the gift at LevelInfoLoaded and may auto-show the gift box. A
 * successful purchase of the gift marks the user model as bought, drops the cached gift and closes
 * the promotion.
 */
using System;
using UnityEngine;
using QuabeRex;

public class PromotionNewYear : IPromotion
{
	// Constants
	public const string EVENT_STATE_CHANGED = "PromotionNewYear.StateChanged";
	public const string EVENT_PURCHASE_STATE_CHANGED = "PromotionNewYear.PurchaseStateChanged";
	public const string IAP_KEY_GIFT = "com.matchington.mansion.newyear499";

	// Attributes
	private NewYearActivityController _controller;
	private NewYearActivityUserModel _userModel;
	private DiamondPayItem _gift;
	private bool _isOpen;

	// Singleton
	private static PromotionNewYear _instance = null;

	/// <summary>
	/// Created on first access. The private constructor leaves this as the only way to obtain an
	/// instance.
	/// </summary>
	public static PromotionNewYear Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PromotionNewYear();
			}
			return _instance;
		}
	}

	private PromotionNewYear()
	{
	}

	// IPromotion
	public Type MapButtonType { get { return typeof(NewYearGiftEntry); } }

	public Type GiftBoxType { get { return typeof(NewYearGiftBox); } }

	/// <summary>
	/// True only in ActivityPeriod.PreStarted. It is false when ActivityManager is not yet
	/// available.
	/// </summary>
	public bool IsPreOpen
	{
		get
		{
			if (QuabeRex.Singleton<ActivityManager>.Instance != null)
			{
				ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_NewYear_Sale);
				if (period == ActivityPeriod.PreStarted)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The getter also requires time left, so IsOpen reads false once the sale runs out even if the
	/// setter never ran. The setter fires EVENT_STATE_CHANGED only on a real change.
	/// </summary>
	public bool IsOpen 
	{ 
		get 
		{
			return _isOpen && (GetCurrentGiftLeftTime() > 0);
		}
		private set
		{
			if (_isOpen != value)
			{
				_isOpen = value;
				EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
			}
		}
	}

	public int OpenLevel
	{
		get
		{
			int level = 0;
			ActivityConfig activityConfig = QuabeRex.Singleton<ActivityManager>.Instance.GetConfig(ActivityType.Feature_NewYear_Sale);
			if (activityConfig != null)
			{
				level = activityConfig.Level;
			}
			return level;
		}
	}

	/// <summary>
	/// The activity resources must be loaded, and then either the pre-open or the open state makes
	/// the promotion showable.
	/// </summary>
	public bool CanShow
	{
		get
		{
			return AssetsReady && (IsPreOpen || IsOpen);
		}
	}

	private bool AssetsReady { get { return QuabeRex.Singleton<ActivityManager>.Instance != null && QuabeRex.Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.Feature_NewYear_Sale); } }

	/// <summary>
	/// Unlike the cached _gift, this looks the item up in config on every call, whatever the period
	/// or purchase state.
	/// </summary>
	public DiamondPayItem Gift { get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT); } }

	public void Init()
	{
		// Load dynamic data
		UpdateGift();
		// The result depends on UpdateGift having set _controller, _userModel and _gift, because
		// GetCurrentGiftLeftTime returns -1 while any of them is null.
		IsOpen = (GetCurrentGiftLeftTime() > 0);

		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_PRE_START", OnActivityPreOpen);
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
		EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
	}

	public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
	{
		// Only LevelInfoLoaded does any work. Other check points report closed with no popup.
		if (checkPoint == PromotionCheckPoint.LevelInfoLoaded)
		{
			// Check for backend's remote configured
			if (_gift == null)
			{
				UpdateGift();
			}

			IsOpen = (GetCurrentGiftLeftTime() > 0);

			bool hasPopup = CheckToAutoPopup(checkPoint);
			return new PromotionCheckResult(IsOpen, hasPopup);
		}

		return new PromotionCheckResult(false, false);
	}

	public int GetPreOpenLeftTime()
	{
		if (IsPreOpen)
		{
			return (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeftForDisplay(ActivityType.Feature_NewYear_Sale);
		}

		return -1;
	}

	/// <summary>
	/// Returns whole seconds left while the period is Started, and -1 when any cached piece is
	/// missing. After the gift is bought and _gift is cleared, this stays at -1 and IsOpen stays
	/// false.
	/// </summary>
	public int GetCurrentGiftLeftTime()
	{
		if ((QuabeRex.Singleton<ActivityManager>.Instance != null) && (_controller != null) && (_userModel != null) && (_gift != null))
		{
			ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_NewYear_Sale);
			if (period == ActivityPeriod.Started)
			{
				return (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.Feature_NewYear_Sale);
			}
		}
		return -1;
	}

	public NewYearActivityController GetController()
	{
		return _controller;
	}

	public NewYearActivityUserModel GetModel()
	{
		return _userModel;
	}

	public DiamondPayItem GetInnerPay()
	{
		return _gift;
	}

	// Utilities
	private void UpdateGift()
	{
		// The gift is cleared first, so every early return leaves the promotion without a gift. It
		// is set again only when the period is Started and giftPurchaseState is 0.
		_gift = null;
		if (QuabeRex.Singleton<ActivityManager>.Instance == null)
		{
			return;
		}

		_controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<NewYearActivityController>(
			ActivityType.Feature_NewYear_Sale, false);
		if (_controller == null)
		{
			return;
		}

		// The user model is fetched once and kept across later calls.
		if (_userModel == null)
		{
			_userModel = _controller.GetUserModel<NewYearActivityUserModel>();
		}

		ActivityPeriod period = _controller.GetPeriod();
		if ((period == ActivityPeriod.Started) && (_userModel.giftPurchaseState == 0))
		{
			_gift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
		}
	}

	/// <summary>
	/// Check to auto popup when CheckPoint.LevelInfoLoaded
	/// </summary>
	/// <returns>Whether has auto popup or not</returns>
	private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
	{
		// Auto-shows the gift box only when the promotion is open and not pre-open, the main map
		// scene is active, and the controller requests it. The flag is cleared and the time
		// recorded only if the box actually showed, so a failed show is tried again at the next
		// check.
		if (!IsPreOpen && CanShow && (checkPoint == PromotionCheckPoint.LevelInfoLoaded)
			&& QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene()
			&& _controller._isNeedAutoShowActivityMainUI)
		{
			if (PopupPanelManager.Current.ShowNewYearGiftBox(Gift, "AutoPop", true))
			{
				_userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
				_controller._isNeedAutoShowActivityMainUI = false;
				return true;
			}
		}

		return false;
	}

	private void OnActivityPreOpen(ActivityType type)
	{
		if (type == ActivityType.Feature_NewYear_Sale)
		{
			EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
		}
	}

	private void OnActivityClosed(ActivityType type)
	{
		if (type == ActivityType.Feature_NewYear_Sale)
		{
			// Clear dynamic data
			_gift = null;
			IsOpen = false;
			EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
		}
	}

	private void OnPurchaseResult(PurchaseResult result)
	{
		if (Gift == null)
		{
			return;
		}

		// Purchase has failed or canceled
		if (result.code != PurchaseResult.ResultCode.Success)
		{
			return;
		}

		string iapKey = result.iapKey;
		// Only successful results for the gift's key go past this point.
		if (iapKey != Gift.iapId)
		{
			return;
		}

		// Info: Unfinished Gift Purchase => Finished Gift Purchase
		if ((_gift != null) && (iapKey == _gift.iapId))
		{
			if (_userModel != null)
			{
				// Setting the state to 1 keeps later UpdateGift calls from reloading the gift,
				// because UpdateGift only loads it while the state is 0.
				_userModel.giftPurchaseState = 1;
			}

			// Buy 499 gift pack => remove gift/gift pack/gift box
			_gift = null;
		}

		// Hiding the gift after purchase completed.
		if (_gift == null)
		{
			// The IsOpen setter fires its event only on a change. The two events below fire in
			// every case, so listeners refresh even when IsOpen was already false.
			IsOpen = false;
		}
		EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
		EventManager.ExecuteEvent(EVENT_PURCHASE_STATE_CHANGED);
	}
}
