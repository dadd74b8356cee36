/*
 * Keeps the ordered list of promotions and a parallel list of priority values, and decides which
 * promotion opens at a check point. Awake builds both lists and subscribes to activity starts;
 * Init then initializes each promotion in list order. A promotion's index in the list is its
 * display order, which map buttons read through GetPromotionOrder and
 * GetPromotionOrderByMapButtonType. The priority values group promotions so CheckToOpen stops at
 * the end of a group. When an activity starts, the matching promotion's gift is reported to the
 * tracker.
 */
using System;
using System.Collections.Generic;
using QuabeRex;

public class PromotionManager : QuabeRex.Singleton<PromotionManager>, IOrderAction
{
	#region Fields
	/// <summary>
	/// _promotions and _priorities are parallel: entry i of one belongs to entry i of the other.
	/// </summary>
	List<IPromotion> _promotions;
	List<int> _priorities;
	#endregion
	
	#region Public Functions
	private PromotionManager()
	{
	}
	#endregion

	#region Protected Helper Functions
	private void Awake()
	{
        _promotions = new List<IPromotion>();
        _priorities = new List<int>();

        // Priorities start at 0 and rise with ++index; entries added with plain index share the
        // previous value. Example: Halloween gets 6 and DayOfTheDead also 6. NewYear gets 7, the
        // four combination sales and FindDucks share 7, and Daily gets 8.
        int index = -1;
		_promotions.Add(PromotionFeature.Instance);
        _priorities.Add(++index);
        _promotions.Add(PromotionAmazonGift.Instance);
		_priorities.Add(++index);
        _promotions.Add(PromotionValentine.Instance);
		_priorities.Add(++index);
		_promotions.Add(PromotionWinter.Instance);
		_priorities.Add(++index);
		_promotions.Add(PromotionThanksGiving.Instance);
		_priorities.Add(++index);
		_promotions.Add(PromotionChristmas.Instance);
		_priorities.Add(++index);
		_promotions.Add(PromotionHalloween.Instance);
		_priorities.Add(++index);
		_promotions.Add(PromotionDayOfTheDead.Instance);
		_priorities.Add(index);
		_promotions.Add(PromotionNewYear.Instance);
		_priorities.Add(++index);


		// combination
		_promotions.Add(PromotionCombinationSofaSale.Instance);
		_priorities.Add(index);
		_promotions.Add(PromotionCombinationTeaSale.Instance);
		_priorities.Add(index);
		_promotions.Add(PromotionCombinationClockSale.Instance);
		_priorities.Add(index);
		_promotions.Add(PromotionCombinationPackageSale.Instance);
		_priorities.Add(index);

		// daily
		_promotions.Add(PromotionFindDucks.Instance);
		_priorities.Add(index);

		// daily
		_promotions.Add(PromotionDaily.Instance);
		_priorities.Add(++index);


		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnActivityStarted);
	}
	/// <summary>
	/// Maps the started activity type to its promotion's gift and tracks it; types with no mapping
	/// here, or a null gift, record nothing.
	/// </summary>
	private void OnActivityStarted(ActivityType activityType)
	{
		DiamondPayItem gift = null;
		if (activityType == ActivityType.feature_promotion_amazon)
        {
			gift = PromotionAmazonGift.Instance.CurrentGift;
		}
        else if (activityType == ActivityType.Feature_NewYear_Sale)
        {
			gift = PromotionNewYear.Instance.Gift;
		}
        else if (activityType == ActivityType.Apple_Feature_0801)
        {
			gift = PromotionFeature.Instance.CurrentGift;
		} 
        else if (activityType == ActivityType.Combination_Tea_Sale)
        {
			gift = PromotionCombinationTeaSale.Instance.Gift;
		}
        else if (activityType == ActivityType.Combination_Clock_Sale)
        {
			gift = PromotionCombinationClockSale.Instance.Gift;
		}
        else if (activityType == ActivityType.Combination_Sofa_Sale)
        {
			gift = PromotionCombinationSofaSale.Instance.Gift;
		}
        else if (activityType == ActivityType.Combination_Package_Sale)
        {
			gift = PromotionCombinationPackageSale.Instance.Gift;
		}
        else if (activityType == ActivityType.Feature_DayofDead)
        {
			gift = PromotionDayOfTheDead.Instance.CurrentGift;
		}
        else if (activityType == ActivityType.DailyEvent_Ducks)
        {
			gift = PromotionFindDucks.Instance.CurrentGift;
		}
        else if (activityType == ActivityType.Feature_Halloween_Blackcat)
        {
			gift = PromotionHalloween.Instance.CurrentGift;
		}
        else if (activityType == ActivityType.Feature_Winter_Sale)
        {
			gift = PromotionWinter.Instance.Gift;
		}
        else if (activityType == ActivityType.ValentineSale)
        {
			gift = PromotionValentine.Instance.Gift;
		}
        if(gift!=null)
        {
            Tracker.Instance.TrackPromotionStarted(gift.iapId, gift.iapKey);
        }
	}
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            return;
        }
    }
	#endregion
	
	#region Public Functions
	public void Init()
	{
		int promotionCount = _promotions.Count;
		for (int i = 0; i < promotionCount; ++i)
		{
			_promotions[i].Init();
		}
	}
	
	public int GetPromotionOrder(IPromotion promotion)
	{
		// Returns -1 if the promotion is not in the list.
		return _promotions.IndexOf(promotion);
	}
	
	/// <summary>
	/// Index of the first promotion whose MapButtonType equals the given type, or -1.
	/// </summary>
	public int GetPromotionOrderByMapButtonType(Type mapButtonType)
	{
		int promotionCount = _promotions.Count;
		for (int i = 0; i < promotionCount; ++i)
		{
			if (_promotions[i].MapButtonType == mapButtonType)
			{
				return i;
			}
		}
		return -1;
	}
	#endregion
	
	#region IOrderAction Functions
	public IOrderActionType CurrOrderActionType()
    {
		return IOrderActionType.Promotion;
	}
    public bool Execute()
    {
        // On the map scene, returns false without checking while the environment status is not
        // Normal; otherwise returns true only if a promotion opened with a popup.
        if (GameManager.Instance.CurrSceneType == SceneType.MapScene && HopEnvController.Current.Status != HopEnvStatus.Normal)
        {
            return false;
        }
        PromotionCheckResult checkResult = CheckToOpen(PromotionCheckPoint.MapScene);
        return checkResult.IsOpen ? checkResult.HasPopup : false;
    }
	#endregion

	#region IPromotion Functions
	/// <summary>
	/// Walks promotions in list order. Once one opens, its priority is kept and only later
	/// promotions with the same priority are still checked. The walk stops at the first one that
	/// opens with a popup, or when the priority changes. Returns the result of the last promotion
	/// checked. Example: if NewYear (7) opens without a popup, the combination sales and FindDucks
	/// (7) are still checked, but Daily (8) is not.
	/// </summary>
	public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
	{
        PromotionCheckResult result = new PromotionCheckResult(false, false);
        int sameP = -1;
		int promotionCount = _promotions.Count;
		for (int i = 0; i < promotionCount; ++i)
		{
            int p = _priorities[i];
            if (sameP != -1 && p != sameP)
            {
                break;
            }

			IPromotion promotion = _promotions[i];
            result = promotion.CheckToOpen(checkPoint);
            if(result.IsOpen)
            {
                sameP = p;
                if (result.HasPopup)
                {
                    break;
                }
            }
		}
		return result;
	}
	#endregion
}
