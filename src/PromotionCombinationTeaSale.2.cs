using System;
using UnityEngine;
using QuabeRex;

/// <summary>
/// Lazy singleton that holds the tea-sale state. Until Init or CheckToOpen has loaded the gift, the
/// time left reads -1 and the sale counts as closed.
/// </summary>
public class PromotionCombinationTeaSale : IPromotion
{
    public const string EVENT_STATE_CHANGED = "PromotionCombinationTeaSale.StateChanged";
    public static PromotionCombinationTeaSale Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionCombinationTeaSale();
            }

            return _instance;
        }
    }
    private static PromotionCombinationTeaSale _instance = null;

    private CombinationTeaSaleActivityController _controller;    // 整体配置
    private CombinationTeaSaleActivityUserModel _userModel;    // 玩家数据
    private DiamondPayItem _gift;           // 礼包, 缓存层

    /// <summary>
    /// Empty while no controller is loaded, and Gift then looks up an empty key.
    /// </summary>
    public string IAP_KEY_GIFT
    {
        get 
        {
            if (_controller != null)
            {
                return _controller.GetConfig().PromotionSaleIAPKey;
            }

            return string.Empty;
        }
    }

    private bool _isOpen;

    // 截止线了, 接口头文件格式, 别调...
    public Type MapButtonType { get { return typeof(CombinationTeaSaleEntry); } }
    public Type GiftBoxType { get { return typeof(CombinationTeaSaleActivityMainUI); } }

    private PromotionCombinationTeaSale()
    { }

    public bool IsPreOpen
    {
        get
        {
            if (ActivityManager.Instance != null)
            {
                ActivityPeriod period = ActivityManager.Instance.GetActivityPeriod(ActivityType.Combination_Tea_Sale);
                if (period == ActivityPeriod.PreStarted)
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
            // Also needs time left, so IsOpen turns false when the timer runs out even though
            // _isOpen is still set.
            return _isOpen && GetCurrentGiftLeftTime() > 0;
        }
        private set
        {
            // The state event fires only on a real change.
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
            int openLevel = 0;
            ActivityConfig config = ActivityManager.Instance.GetConfig(ActivityType.Combination_Tea_Sale);
            if (config != null)
            {
                openLevel = config.Level;
            }

            // 返回关卡号
            return openLevel;
        }
    }

    //显示的条件: 资源准备完成 && (处于预开启状态 || 处于开启状态)
    public bool CanShow
    {
        get
        {
            return AssetsReady && (IsPreOpen || IsOpen);
        }
    }

    //新系列礼包
    public DiamondPayItem Gift
    {
        get
        {
            return DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        }
    }

    // 检查资源是否准备完成
    private bool AssetsReady
    {
        get
        {
            return ActivityManager.Instance != null && ActivityManager.Instance.GetIsResReady(ActivityType.Combination_Tea_Sale);
        }
    }

    // 模块初始化
    public void Init()
    {
        UpdateGift();

        // Runs after UpdateGift because GetCurrentGiftLeftTime returns -1 while _gift is null.
        IsOpen = GetCurrentGiftLeftTime() > 0;
        
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_PRE_START", OnActivityPreOpen);
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
    }

    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        // Only a won level can open the sale or trigger the auto popup.
        if (checkPoint != PromotionCheckPoint.OnLevelWin)
        {
            return new PromotionCheckResult(false, false);
        }

        // Retries loading, because the controller or config may not have been ready at Init.
        if (_gift == null)
        {
            UpdateGift();
        }

        IsOpen = GetCurrentGiftLeftTime() > 0;

        // 检测是否弹出界面
        bool popup = CheckToAutoPopup(checkPoint);
        return new PromotionCheckResult(IsOpen, popup);
    }

    //预开启的剩余时间
    public int GetPreOpenLeftTime()
    {
        if (IsPreOpen)
        {
            return (int)ActivityManager.Instance.GetTimeLeftForDisplay(ActivityType.Combination_Tea_Sale);
        }

        return -1;
    }

    //活动剩余时间
    public int GetCurrentGiftLeftTime()
    {
        // -1 unless everything is loaded. _gift is cleared after a successful purchase, so a
        // bought sale reads -1 and the popup closes.
        if (ActivityManager.Instance != null && _controller != null && _userModel != null && _gift != null)
        {
            ActivityPeriod period = ActivityManager.Instance.GetActivityPeriod(ActivityType.Combination_Tea_Sale);
            if (period == ActivityPeriod.Started)
            {
                return (int)ActivityManager.Instance.GetTimeLeft(ActivityType.Combination_Tea_Sale);
            }
        }

        return -1;
    }

    public CombinationTeaSaleActivityController GetController()
    {
        return _controller;
    }

    public CombinationTeaSaleActivityUserModel GetModel()
    {
        return _userModel;
    }

    public DiamondPayItem GetInnerPay()
    {
        return _gift;
    }

    private void UpdateGift()
    {
        // Cleared first, so every early return leaves no gift cached.
        _gift = null;
        if (ActivityManager.Instance == null)
        {
            return;
        }

        _controller = ActivityManager.Instance.GetController<CombinationTeaSaleActivityController>(ActivityType.Combination_Tea_Sale);  // 复用
        if (_controller == null)
        {
            return;
        }

        // The user model is taken once from the first controller found and kept afterwards.
        if (_userModel == null)
        {
            _userModel = _controller.GetUserModel<CombinationTeaSaleActivityUserModel>();
        }

        ActivityPeriod period = _controller.GetPeriod();
        // giftPurchaseState is set to 1 after a successful purchase. Once it is 1, the gift is
        // never cached again.
        if (period == ActivityPeriod.Started && _userModel.giftPurchaseState == 0)
        {
            _gift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        }
    }
    
    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        if (IsPreOpen)
        {
            return false;
        }

        if (!CanShow)
        {
            return false;
        }

        // The auto-show flag is cleared only when the popup is actually shown, so a refused show
        // is retried on the next win.
        if (checkPoint == PromotionCheckPoint.OnLevelWin && GameManager.Instance.IsActiveMainMapScene() && _controller._isNeedAutoShowActivityMainUI)
        {
            if (PopupPanelManager.Current.ShowCombination_Tea_SaleMainUI(Gift, "AutoPop", true))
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
        if (type == ActivityType.Combination_Tea_Sale)
        {
            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.Combination_Tea_Sale)
        {
            _gift = null;
            IsOpen = false;

            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnPurchaseResult(PurchaseResult result)
    {
        // Gift reads the config on each access, so it is non-null even after _gift was cleared.
        if (Gift == null)
        {
            return;
        }

        if (result.code != 0)
        {
            return;
        }

        string iapKey = result.iapKey;
        if (iapKey != Gift.iapId)
        {
            return;
        }

        // The _gift check makes the state update and tracking happen once per sale, since _gift is
        // cleared right after.
        if (_gift != null && iapKey == _gift.iapId)
        {
            if (_userModel != null)
            {
                _userModel.giftPurchaseState = 1;
            }

            // 礼包购买成功的埋点
            Tracker.Instance.TrackGotGiftBox(_gift.iapKey, _gift.iapId, ActivityManager.Instance.GetConfigID(ActivityType.Combination_Tea_Sale));
            _gift = null;
        }

        if (_gift == null)
        {
            IsOpen = false;
        }

        // Raised on every successful purchase of this key, even if IsOpen did not change.
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }
}
