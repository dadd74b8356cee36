/*
 * Singleton that ties a one-item gift to an activity run by ActivityManager, keeping its state in
 * PlayerPrefs: the last activity id, the last auto-popup key and a purchase counter. A gift exists
 * only while the activity is started, the stored id matches the running config id and the counter
 * is zero. Init, CheckToOpen and the activity and purchase events update the gift and raise
 * "PromotionDayOfTheDead.StateChanged" with no argument.
 */
using System;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class PromotionDayOfTheDead : IPromotion
{
	public const string EVENT_STATE_CHANGED = "PromotionDayOfTheDead.StateChanged";

	public const string IAP_KEY_GIFT = "com.matchington.mansion.dayofdead399";

	private const string DATA_KEY_LAST_ACTIVITY_ID = "PromotionDayOfTheDead.LastActivityId";

	private const string DATA_KEY_LAST_AUTO_POPUP_DATE = "PromotionDayOfTheDead.LastAutoPopupDate";

	private const string DATA_KEY_PURCHASE_STATE = "PromotionDayOfTheDead.PurchaseState";

	private static PromotionDayOfTheDead _instance;

	private DiamondPayItem _currentGift;

	private bool _isOpen;

	public static PromotionDayOfTheDead Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PromotionDayOfTheDead();
			}
			return _instance;
		}
	}

	public Type MapButtonType => typeof(DayOfTheDeadGiftEntry);

	public Type GiftBoxType => typeof(DayOfTheDeadGiftBox);

	public bool IsPreOpen
	{
		get
		{
			if (Singleton<ActivityManager>.Instance != null)
			{
				ActivityPeriod activityPeriod = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_DayofDead);
				if (activityPeriod == ActivityPeriod.PreStarted)
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool IsOpen
	{
		get
		{
			return _isOpen && GetCurrentGiftLeftTime() > 0;
		}
		private set
		{
			if (_isOpen != value)
			{
				_isOpen = value;
				EventManager.ExecuteEvent("PromotionDayOfTheDead.StateChanged");
			}
		}
	}

	/// <summary>
	/// True during pre-open even with no gift, as long as the activity's resources are ready.
	/// </summary>
	public bool CanShow => AssetsReady && (IsPreOpen || IsOpen);

	public DiamondPayItem FirstGift => DiamondPayConfig.Current.GetPayItem("com.matchington.mansion.dayofdead399");

	public DiamondPayItem CurrentGift => _currentGift;

	private bool AssetsReady => Singleton<ActivityManager>.Instance != null && Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.Feature_DayofDead);

	private PromotionDayOfTheDead()
	{
	}

	public void Init()
	{
		UpdateCurrentGift(isInit: true);
		IsOpen = (GetCurrentGiftLeftTime() > 0);
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_PRE_START", OnActivityPreOpen);
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
		EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
	}

	public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
	{
		// Only the zero check point value is handled; every other value returns closed with no
		// popup.
		if (checkPoint != 0)
		{
			return new PromotionCheckResult(false, false);
		}
		if (CurrentGift == null)
		{
			UpdateCurrentGift(isInit: false);
		}
		IsOpen = (GetCurrentGiftLeftTime() > 0);
		bool isAutoPopup = CheckToAutoPopup(checkPoint);
		return new PromotionCheckResult(IsOpen, isAutoPopup);
	}

	public int GetPreOpenLeftTime()
	{
		if (IsPreOpen)
		{
			return (int)Singleton<ActivityManager>.Instance.GetTimeLeftForDisplay(ActivityType.Feature_DayofDead);
		}
		return -1;
	}

	public int GetCurrentGiftLeftTime()
	{
		if (CurrentGift != null && Singleton<ActivityManager>.Instance != null)
		{
			ActivityPeriod activityPeriod = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_DayofDead);
			if (activityPeriod == ActivityPeriod.Started)
			{
				// Time is reported only when the stored activity id equals the running activity's
				// config id; a stale or missing id gives -1.
				int @int = PlayerPrefs.GetInt("PromotionDayOfTheDead.LastActivityId", 0);
				int id = Singleton<ActivityManager>.Instance.GetController<DayOfTheDeadPromotionController>(ActivityType.Feature_DayofDead).GetConfig().Id;
				if (@int == id)
				{
					return (int)Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.Feature_DayofDead);
				}
			}
		}
		return -1;
	}

	public void Reset()
	{
		PlayerPrefs.DeleteKey("PromotionDayOfTheDead.LastActivityId");
		PlayerPrefs.DeleteKey("PromotionDayOfTheDead.LastAutoPopupDate");
		PlayerPrefs.DeleteKey("PromotionDayOfTheDead.PurchaseState");
		PlayerPrefs.Save();
		_currentGift = null;
		IsOpen = false;
	}

	private void UpdateCurrentGift(bool isInit)
	{
		_currentGift = null;
		if (Singleton<ActivityManager>.Instance == null)
		{
			return;
		}
		ActivityPeriod activityPeriod = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_DayofDead);
		if (activityPeriod == ActivityPeriod.Started)
		{
			int @int = PlayerPrefs.GetInt("PromotionDayOfTheDead.LastActivityId", 0);
			int id = Singleton<ActivityManager>.Instance.GetController<DayOfTheDeadPromotionController>(ActivityType.Feature_DayofDead).GetConfig().Id;
			// A new activity id is not recorded during Init, so the gift stays null until
			// CheckToOpen runs. Otherwise any stored old id triggers Reset before the new id is
			// saved.
			if (@int != id)
			{
				if (isInit)
				{
					return;
				}
				if (@int != 0)
				{
					Reset();
				}
				PlayerPrefs.SetInt("PromotionDayOfTheDead.LastActivityId", id);
				PlayerPrefs.Save();
			}
			// Zero means the gift was not yet bought in this activity. A successful purchase
			// increments the counter, so the gift is not recreated.
			int int2 = PlayerPrefs.GetInt("PromotionDayOfTheDead.PurchaseState", 0);
			if (int2 == 0)
			{
				_currentGift = DiamondPayConfig.Current.GetPayItem("com.matchington.mansion.dayofdead399");
			}
		}
	}

	private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
	{
		// With IsPreOpen false, CanShow needs IsOpen, which needs time left above zero and so a
		// non-null CurrentGift; that makes reading CurrentGift.icon below possible.
		if (!IsPreOpen && CanShow && checkPoint == PromotionCheckPoint.HopMapScene)
		{
			string @string = PlayerPrefs.GetString("PromotionDayOfTheDead.LastAutoPopupDate", string.Empty);
			// The key is the gift icon plus today's UTC date in the current culture's short
			// format, so the popup appears at most once per day per icon. The key is stored only
			// when the popup actually showed.
			string value = CurrentGift.icon + DateTime.UtcNow.ToShortDateString();
			if (@string != value && PopupPanelManager.Current.ShowDayOfTheDeadGiftBox(CurrentGift, "AutoPop"))
			{
				PlayerPrefs.SetString("PromotionDayOfTheDead.LastAutoPopupDate", value);
				PlayerPrefs.Save();
				return true;
			}
		}
		return false;
	}

	private void OnActivityPreOpen(ActivityType type)
	{
		if (type == ActivityType.Feature_DayofDead)
		{
			EventManager.ExecuteEvent("PromotionDayOfTheDead.StateChanged");
		}
	}

	private void OnActivityClosed(ActivityType type)
	{
		if (type == ActivityType.Feature_DayofDead)
		{
			// Reset clears the saved id, popup key and counter so the next activity starts fresh.
			// Its IsOpen change may already have raised the event, which then fires again here.
			Reset();
			EventManager.ExecuteEvent("PromotionDayOfTheDead.StateChanged");
		}
	}

	private void OnPurchaseResult(PurchaseResult result)
	{
		if (result.code == IAPResult.Success)
		{
			string iapKey = result.iapKey;
			if (CurrentGift != null && iapKey == CurrentGift.iapId)
			{
				int num = PlayerPrefs.GetInt("PromotionDayOfTheDead.PurchaseState", 0) + 1;
				PlayerPrefs.SetInt("PromotionDayOfTheDead.PurchaseState", num);
				PlayerPrefs.Save();
				_currentGift = null;
				IsOpen = false;
			}
		}
	}
}
