/*
 * Singleton that decides when to offer a timed diamond gift and which pay item it is. CheckToOpen
 * downloads missing assets, closes an expired gift, picks a new gift from install age, level, cash
 * and purchase history, and may auto-show the sale popup. Each change of the open flag raises
 * "PromotionDaily.StateChanged" with the new value. A successful purchase of the current gift
 * closes it, and the schedule is saved and restored through the JSON methods.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class PromotionDaily : IPromotion
{
	public const string EVENT_STATE_CHANGED = "PromotionDaily.StateChanged";

	private static PromotionDaily _instance;

	private int _costCoins;

	private long _nextGiftTime;

	private DiamondPayItem _lastIap;

	private DiamondPayItem _currentGift;

	private long _lastGiftTime;

	private bool _isOpen;

	private bool _isDownloadingAssets;

	public static PromotionDaily Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PromotionDaily();
			}
			return _instance;
		}
	}

	public System.Type MapButtonType => typeof(HopUIDiamondGiftEntry);

	public System.Type GiftBoxType => typeof(CoinSaleGiftBoxPop);

	public bool IsOpen
	{
		// Reports closed once the gift's time runs out, even though _isOpen stays set until the
		// next CheckToOpen or CloseCurrentGift.
		get
		{
			return _isOpen && GetCurrentGiftLeftTime() > 0;
		}
		private set
		{
			if (_isOpen != value)
			{
				_isOpen = value;
				EventManager.ExecuteEvent("PromotionDaily.StateChanged", _isOpen);
			}
		}
	}

	public int CostCoins
	{
		get
		{
			return _costCoins;
		}
		set
		{
			_costCoins = value;
		}
	}

	public DiamondPayItem CurrentGift => _currentGift;

	public bool CanShow => IsOpen && AssetsReady;

	private int PurchasedGrade
	{
		get
		{
			// Grade of the most expensive purchase made since the last gift began, or -1 when
			// there is no such purchase or its pay item is unknown.
			long uTCTimestamp = TimeUtil.GetUTCTimestamp();
			string expensivestPurchaseRecord = Singleton<GameManager>.Instance.User.GetExpensivestPurchaseRecord((int)_lastGiftTime, (int)uTCTimestamp);
			if (expensivestPurchaseRecord != null)
			{
				DiamondPayItem payItem = DiamondPayConfig.Current.GetPayItem(expensivestPurchaseRecord);
				if (payItem != null)
				{
					return payItem.Grade;
				}
			}
			return -1;
		}
	}

	private bool AssetsReady => !Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, "CoinSaleGiftBox.ab".ToLower());

	private PromotionDaily()
	{
	}

	public void Init()
	{
		IsOpen = GetCurrentGiftLeftTime() > 0;
		EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
	}

	public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
	{
		if (checkPoint != 0 && checkPoint != PromotionCheckPoint.DiamondShop)
		{
			return new PromotionCheckResult(false, false);
		}
		// Missing assets start one download and skip this check; _isDownloadingAssets keeps later
		// calls from starting the download again.
		if (!AssetsReady && !_isDownloadingAssets)
		{
			Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, "CoinSaleGiftBox.ab".ToLower());
			_isDownloadingAssets = true;
			return new PromotionCheckResult(false, false);
		}
		if (CurrentGift != null)
		{
			int currentGiftLeftTime = GetCurrentGiftLeftTime();
			if (currentGiftLeftTime <= 0)
			{
				CloseCurrentGift(currentGiftLeftTime);
			}
		}
		bool flag = false;
		if (CurrentGift == null)
		{
			long uTCTimestamp = TimeUtil.GetUTCTimestamp();
			DiamondPayItem diamondPayItem = null;
			// A _nextGiftTime of zero means no gift was ever scheduled, so the first-time rules
			// apply.
			diamondPayItem = ((_nextGiftTime == 0L) ? FirstTimeGiftLogic() : NextTimeGiftLogic());
			if (diamondPayItem != null && CoinSaleGiftBoxPop.PriceAvailable(diamondPayItem))
			{
				// The next gift may come after this gift's interval plus its duration: started at
				// 1000 with interval 3600 and duration 600, that is 5200.
				_nextGiftTime = uTCTimestamp + diamondPayItem.GetIntervalTime() + diamondPayItem.DurationTime;
				_costCoins = 0;
				_lastIap = diamondPayItem;
				_currentGift = diamondPayItem;
				_lastGiftTime = uTCTimestamp;
				Tracker.Instance.TrackPromotionStarted(diamondPayItem.iapId, diamondPayItem.iapKey);
				flag = true;
			}
		}
		IsOpen = GetCurrentGiftLeftTime() > 0;
		bool flag2 = false;
		// Auto-pops only for a gift started by this very call at the HopMapScene check point.
		if (CanShow && flag && checkPoint == PromotionCheckPoint.HopMapScene)
		{
			flag2 = PopupPanelManager.Current.ShowSaleGiftBoxUI(CurrentGift, "AutoPop");
		}
		return new PromotionCheckResult(IsOpen, flag2);
	}

	public int GetCurrentGiftLeftTime()
	{
		if (CurrentGift != null)
		{
			// Remaining seconds: with duration 600 and 250 s elapsed it is 350. It is clamped at 0
			// after expiry and is -1 with no gift.
			int num = (int)(TimeUtil.GetUTCTimestamp() - _lastGiftTime);
			return Mathf.Max(CurrentGift.DurationTime - num, 0);
		}
		return -1;
	}

	private void OnPurchaseResult(PurchaseResult result)
	{
		if (result.code == IAPResult.Success)
		{
			string iapKey = result.iapKey;
			if (CurrentGift != null && iapKey == CurrentGift.iapId)
			{
				CloseCurrentGift();
			}
		}
	}

	private DiamondPayItem FirstTimeGiftLogic()
	{
		int firstPromotionComeOutLevel = CommonConfig.FirstPromotionComeOutLevel;
		int purchasedGrade = PurchasedGrade;
		int num = (int)TimeUtil.GetUTCTimestamp();
		UserModel user = Singleton<GameManager>.Instance.User;
		// Whole days since install, by integer division, so 200000 seconds gives 2.
		int num2 = (num - user.InstallTime) / 60 / 60 / 24;
		DiamondPayItem result = null;
		// Past OtherPromotionComeOutDay, a low-cash user gets the grade-0 item if the best
		// purchase was grade 0, else the grade after it (from -1 when nothing was bought). In the
		// earlier window only grade-0 buyers qualify.
		if (user.CurrMaxLevel >= firstPromotionComeOutLevel)
		{
			if (num2 >= CommonConfig.OtherPromotionComeOutDay)
			{
				if (user.CashBase < CommonConfig.OtherPromotionComeOutCoins)
				{
					if (purchasedGrade == 0)
					{
						result = DiamondPayConfig.Current.GetPayGiftItemByGrace(0, false);
					}
					else
					{
						result = DiamondPayConfig.Current.GetPayGiftItemNextGrace(purchasedGrade, true);
					}
				}
			}
			else if (num2 >= CommonConfig.FirstPromotionComeOutDay && user.CashBase < CommonConfig.FirstPromotionComeOutCoins && purchasedGrade == 0)
			{
				result = DiamondPayConfig.Current.GetPayGiftItemByGrace(0, false);
			}
		}
		return result;
	}

	private DiamondPayItem NextTimeGiftLogic()
	{
		DiamondPayItem diamondPayItem = null;
		int uTCTimestamp = (int)TimeUtil.GetUTCTimestamp();
		// Waits for the scheduled time. A purchase since the last gift moves up from the last
		// gift's grade; spent CostCoins keep that grade, with 0 raised to 2; otherwise the grade
		// moves down.
		if (uTCTimestamp > _nextGiftTime)
		{
			int num = (_lastIap == null) ? 0 : _lastIap.Grade;
			if (PurchasedGrade >= 0)
			{
				diamondPayItem = DiamondPayConfig.Current.GetPayGiftItemNextGrace(num, true);
			}
			else if (_costCoins > 0)
			{
				if (num == 0)
				{
					num = 2;
				}
				diamondPayItem = DiamondPayConfig.Current.GetPayGiftItemByGrace(num, false);
			}
			else
			{
				diamondPayItem = DiamondPayConfig.Current.GetPayGiftItemPreviousGrace(num);
			}
		}
		if (diamondPayItem != null)
		{
			UserModel user = Singleton<GameManager>.Instance.User;
			// The chosen gift is still dropped when the user's cash is at or above its
			// ComeOutCoins.
			if (user.CashBase < diamondPayItem.ComeOutCoins)
			{
				return diamondPayItem;
			}
		}
		return null;
	}

	private void CloseCurrentGift(long leftTime = -1L)
	{
		if (leftTime < 0)
		{
			leftTime = GetCurrentGiftLeftTime();
		}
		// Pulls the schedule in by the unused time: closing with 400 s left moves 5200 to 4800.
		_nextGiftTime -= leftTime;
		_currentGift = null;
		IsOpen = false;
	}

	public void DeserializeFromJson(MTJSONObject curJson, UserDataDeserializeType type)
	{
		if (!(curJson == null) && type == UserDataDeserializeType.Serializable)
		{
			_nextGiftTime = curJson.GetLong("DiamondGift_NextGiftTime", 0L);
			_costCoins = curJson.GetInt("DiamondGift_CostCoin", 0);
			MTJSONObject mTJSONObject = curJson.Get("DiamondGift_lastIap");
			if (mTJSONObject != null && mTJSONObject.isDict)
			{
				_lastIap = new DiamondPayItem();
				_lastIap.DeserializeFromJson(mTJSONObject);
			}
			else
			{
				_lastIap = null;
			}
			MTJSONObject mTJSONObject2 = curJson.Get("DiamondGift_currentIap");
			if (mTJSONObject2 != null && mTJSONObject2.isDict)
			{
				_currentGift = new DiamondPayItem();
				_currentGift.DeserializeFromJson(mTJSONObject2);
			}
			else
			{
				_currentGift = null;
			}
			_lastGiftTime = curJson.GetLong("DiamondGift_lastGiftTime", 0L);
		}
	}

	public MTJSONObject SerializeToJson(UserDataSerializeType type)
	{
		if (type == UserDataSerializeType.Save)
		{
			MTJSONObject mTJSONObject = MTJSONObject.CreateDict();
			mTJSONObject.Set("DiamondGift_NextGiftTime", _nextGiftTime);
			mTJSONObject.Set("DiamondGift_CostCoin", _costCoins);
			// Null gifts are left out of the JSON, and deserializing turns a missing key back into
			// null.
			if (_lastIap != null)
			{
				mTJSONObject.Set("DiamondGift_lastIap", _lastIap.SerializeToJson());
			}
			if (CurrentGift != null)
			{
				mTJSONObject.Set("DiamondGift_currentIap", CurrentGift.SerializeToJson());
			}
			mTJSONObject.Set("DiamondGift_lastGiftTime", _lastGiftTime);
			return mTJSONObject;
		}
		return null;
	}

	/// <summary>
	/// Clears the schedule but leaves the open flag alone and raises no event.
	/// </summary>
	public void Reset()
	{
		_nextGiftTime = 0L;
		_costCoins = 0;
		_lastIap = null;
		_lastGiftTime = 0L;
		_currentGift = null;
	}
}
