/*
 * Tracks the Halloween black cat promotion using ActivityManager's period for that activity and a
 * few PlayerPrefs keys. A gift is offered only while the activity is Started, the saved activity
 * id matches the running one and no purchase has been recorded. CheckToOpen recomputes IsOpen when
 * map buttons refresh, and may also auto-open the gift box. Changes to IsOpen and the pre-start
 * and close activity events raise EVENT_STATE_CHANGED, which HalloweenGiftEntry listens to.
 * OnAwardDone completes the activity only on the House map; elsewhere it queues itself in
 * CrossMapTaskManager.
 */
using System;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class PromotionHalloween : IPromotion
{
	public const string EVENT_STATE_CHANGED = "PromotionHalloween.StateChanged";

	public const string IAP_KEY_GIFT = "com.matchington.mansion.halloweenblackcat999";

	private const string DATA_KEY_LAST_ACTIVITY_ID = "PromotionHalloween.LastActivityId";
	private const string DATA_KEY_LAST_AUTO_POPUP_DATE = "PromotionHalloween.LastAutoPopupDate";
	/// <summary>
	/// Counts successful gift purchases. Any value other than 0 stops UpdateCurrentGift from
	/// offering the gift.
	/// </summary>
	private const string DATA_KEY_PURCHASE_STATE = "PromotionHalloween.PurchaseState";
	/// <summary>
	/// When this key is present, a completion is pending, and Init retries it through
	/// OnAwardDone(true).
	/// </summary>
	private const string DATA_KEY_SET_COMPLETE_STATE = "PromotionHalloween.SetCompleteState";

	private static PromotionHalloween _instance;

	private DiamondPayItem _currentGift;
	private bool _isOpen;

	private PromotionHalloween() { }

	public static PromotionHalloween Instance
	{
		get
		{
			if (_instance == null) { _instance = new PromotionHalloween(); }
			return _instance;
		}
	}

	public Type MapButtonType { get { return typeof(HalloweenGiftEntry); } }

	public Type GiftBoxType { get { return typeof(HalloweenGiftBox); } }

	public bool IsPreOpen
	{
		get
		{
			if (Singleton<ActivityManager>.Instance != null)
			{
				ActivityPeriod period = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_Halloween_Blackcat);
				if (period == ActivityPeriod.PreStarted) { return true; }
			}
			return false;
		}
	}

	public bool IsOpen
	{
		get
		{
			// The stored flag alone is not enough; the remaining time is checked on every read.
			return _isOpen && GetCurrentGiftLeftTime() > 0;
		}
		private set
		{
			// EVENT_STATE_CHANGED fires only when the value actually flips.
			if (_isOpen != value)
			{
				_isOpen = value;
				EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
			}
		}
	}

	public bool CanShow
	{
		get { return AssetsReady && (IsPreOpen || IsOpen); }
	}

	public DiamondPayItem FirstGift
	{
		get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT); }
	}

	public DiamondPayItem CurrentGift
	{
		get { return _currentGift; }
	}

	private bool AssetsReady
	{
		get
		{
			return Singleton<ActivityManager>.Instance != null
				&& Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.Feature_Halloween_Blackcat);
		}
	}

	public void Init()
	{
		// With init true, a mismatched saved activity id leaves no gift. The id is adopted only
		// later, by CheckToOpen.
		UpdateCurrentGift(true);
		IsOpen = GetCurrentGiftLeftTime() > 0;
		// With init true, this only resumes a completion left pending from an earlier run.
		OnAwardDone(true);

		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_PRE_START", OnActivityPreOpen);
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
		EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
	}

	public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
	{
		if (checkPoint != PromotionCheckPoint.OnRefreshMapButton)
		{
			return new PromotionCheckResult(false, false);
		}

		// This is where a new activity id gets adopted, because init is false here.
		if (CurrentGift == null) { UpdateCurrentGift(false); }
		IsOpen = GetCurrentGiftLeftTime() > 0;

		bool isPopPanel = CheckToAutoPopup(checkPoint);

		return new PromotionCheckResult(IsOpen, isPopPanel);
	}

	public int GetPreOpenLeftTime()
	{
		if (IsPreOpen)
		{
			return (int)Singleton<ActivityManager>.Instance.GetTimeLeftForDisplay(ActivityType.Feature_Halloween_Blackcat);
		}
		return -1;
	}

	public int GetCurrentGiftLeftTime()
	{
		if (CurrentGift != null && Singleton<ActivityManager>.Instance != null)
		{
			ActivityPeriod period = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_Halloween_Blackcat);
			if (period == ActivityPeriod.Started)
			{
				// A mismatch between the saved id and the running id gives -1, so IsOpen stays
				// false.
				int lastActivityId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
				int currActivityId = Singleton<ActivityManager>.Instance.GetController<HalloweenBlackCatController>(ActivityType.Feature_Halloween_Blackcat).GetConfig().Id;
				if (lastActivityId == currActivityId)
				{
					return (int)Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.Feature_Halloween_Blackcat);
				}
			}
		}
		return -1;
	}

	public void Reset()
	{
 		PlayerPrefs.DeleteKey(DATA_KEY_LAST_ACTIVITY_ID);
		PlayerPrefs.DeleteKey(DATA_KEY_LAST_AUTO_POPUP_DATE);
		PlayerPrefs.DeleteKey(DATA_KEY_PURCHASE_STATE);
		PlayerPrefs.DeleteKey(DATA_KEY_SET_COMPLETE_STATE);
		PlayerPrefs.Save();
		_currentGift = null;
		IsOpen = false;
	}

	public bool OnAwardDone(bool init = false)
	{
		// With init true, nothing happens unless a pending completion was recorded.
		if (init && !PlayerPrefs.HasKey(DATA_KEY_SET_COMPLETE_STATE)) { return false; }

		HalloweenBlackCatController controller = Singleton<ActivityManager>.Instance.GetController<HalloweenBlackCatController>(ActivityType.Feature_Halloween_Blackcat);
		if (controller != null)
		{
			// Completion needs the environment controller and the House map. Reset then clears the
			// pending key and all other saved state.
			if (HopEnvController.Current != null && Singleton<GameManager>.Instance.User.CurrentMap == MapType.House)
			{
				controller.SetComplete();
				Reset();
				return true;
			}
			else
			{
				if (!init)
                {
					// The pending key is written only on a fresh call; during Init it already
					// exists. The queued retry calls with init false.
					PlayerPrefs.SetInt(DATA_KEY_SET_COMPLETE_STATE, 0);
					PlayerPrefs.Save();
				}
				CrossMapTaskManager.Instance.AddTask(MapType.House, () => { return OnAwardDone(); });
			}
		}
		else
		{
			MTDebug.LogError("[PromotionHalloween] OnAwardDone: HalloweenBlackCatController is null.");
		}
		return false;
	}

	private void UpdateCurrentGift(bool init)
	{
		_currentGift = null;

		if (Singleton<ActivityManager>.Instance == null)
		{
			return;
		}

		ActivityPeriod period = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_Halloween_Blackcat);
		if (period == ActivityPeriod.Started)
		{
			int currActivityId = Singleton<ActivityManager>.Instance.GetController<HalloweenBlackCatController>(ActivityType.Feature_Halloween_Blackcat).GetConfig().Id;
			int lastActivityId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
			// Example: saved id 5 and current id 6 trigger Reset, which clears the old run, then 6
			// is stored. A saved id of 0 means no earlier run, so the new id is just stored.
			if (lastActivityId != currActivityId)
			{
				if (init) { return; }
				if (lastActivityId != 0) { Reset(); }
				PlayerPrefs.SetInt(DATA_KEY_LAST_ACTIVITY_ID, currActivityId);
				PlayerPrefs.Save();
			}

			int purchaseState = PlayerPrefs.GetInt(DATA_KEY_PURCHASE_STATE, 0);
			if (purchaseState == 0)
			{
				_currentGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
			}
		}
	}

	private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
	{
		if (!IsPreOpen && CanShow && checkPoint == PromotionCheckPoint.OnRefreshMapButton)
		{
			string lastPopDateString = PlayerPrefs.GetString(DATA_KEY_LAST_AUTO_POPUP_DATE, string.Empty);
			// The key is the icon plus the UTC short date, so the box auto-opens at most once per
			// UTC day. The key is saved only if the box actually showed.
			string currPopDateString = CurrentGift.icon + DateTime.UtcNow.ToShortDateString();
			if (lastPopDateString != currPopDateString && PopupPanelManager.Current.ShowHalloweenGiftBox(CurrentGift, "AutoPop", true))
			{
				PlayerPrefs.SetString(DATA_KEY_LAST_AUTO_POPUP_DATE, currPopDateString);
				PlayerPrefs.Save();
				return true;
			}
		}
		return false;
	}

	private void OnActivityPreOpen(ActivityType type)
	{
		if (type == ActivityType.Feature_Halloween_Blackcat)
		{
			EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
		}
	}

	private void OnActivityClosed(ActivityType type)
	{
		if (type == ActivityType.Feature_Halloween_Blackcat)
		{
			Reset();
			EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
		}
	}

	private void OnPurchaseResult(PurchaseResult result)
	{
		// Only code 0 counts. The purchase is recorded, and clearing the gift closes the promotion
		// and fires the state event.
		if (result.code != 0) { return; }

		string key = result.iapKey;
		if (CurrentGift != null && key == CurrentGift.iapId)
		{
			int purchaseState = PlayerPrefs.GetInt(DATA_KEY_PURCHASE_STATE, 0);
			PlayerPrefs.SetInt(DATA_KEY_PURCHASE_STATE, ++purchaseState);
			PlayerPrefs.Save();

			_currentGift = null;
			IsOpen = false;
		}
	}
}
