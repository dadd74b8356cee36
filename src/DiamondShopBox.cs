/*
 * Shop popup listing diamond purchase items, with an optional savings pot widget and one promotion
 * gift. On show it reads the DiamondShopBoxInfo passed as data, logs entry, checks promotions and
 * calls UpdateList. UpdateList chooses which items fill the fixed slots and sizes the grid, gift
 * area and background. While a promotion or the savings pot is visible the list starts folded with
 * fewer items, and UnFold expands it. StartBuy and FinishedBuy switch button states and the static
 * IsBuying flag, which keeps Escape from closing during a purchase. Closing reopens the panel the
 * shop came from.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using QuabeRex.Purchase;
using QuabeRex;

/// <summary>
/// 宝石商店界面
/// </summary>
public class DiamondShopBox : PopupPanel
{
	#region Public Proterpty
    public DiamondShopItem[] items;
    public GameObject MoreBtn;
    public RectTransform Rect_Grid;
    public RectTransform Rect_Gift;
    public DiamondShopItem promotionDailyGiftItem;
    public DiamondShopItemCombinationSale promotionCominationSaleItem;
    public RectTransform Rect_Normail;
    public RectTransform BgRect;
    public ScrollRect scrollRect;
    /// <summary>
    /// Static, so it is shared by all shop instances; set in StartBuy and cleared in FinishedBuy.
    /// </summary>
    public static bool IsBuying = false;
    #endregion
    #region Private Proterpty
    /// <summary>
    /// Cleared for good by UnFold; FoldUI combines it with what is currently on screen.
    /// </summary>
    private bool _foldUI = true;

    private DiamondShopBoxInfo _info;

    /// <summary>
    /// Fetched in UpdateList, so savingPot is false until the list has been built once.
    /// </summary>
    private SaveMoneyActivityController saveMoneyActivityController;

    #endregion

    /// <summary>
    /// Prices count as available only when the purchase manager exists, the list is non-empty and
    /// every item has a non-empty price string; one missing price returns false.
    /// </summary>
    public static bool PriceAvailable(DiamondShopBoxInfo info)
    {
        if (MTPurchaseManager.Instance == null || info.shopItemList == null || info.shopItemList.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < info.shopItemList.Count; i++)
        {
            string price = MTPurchaseManager.Instance.PriceStringOfItem(info.shopItemList[i].iapId);
            if (string.IsNullOrEmpty(price)) return false;
        }

        return true;
    }
    private bool savingPot
    {
        get
        {
            return saveMoneyActivityController != null && saveMoneyActivityController.GetPeriod() == ActivityPeriod.Started;
        }
    }

    private bool FoldUI
    {
        get
        {
            // Folding applies only while the user has not unfolded and a promotion gift or the
            // savings pot takes up space.
            return _foldUI && (canShowPromotionGift || savingPot);
        }
    }

    private bool canShowPromotionGift
    {
        get
        {
            return PromotionDaily.Instance.CanShow || PromotionCombinationTeaSale.Instance.CanShow
                || PromotionCombinationPackageSale.Instance.CanShow
                || PromotionCombinationSofaSale.Instance.CanShow
                || PromotionCombinationClockSale.Instance.CanShow;
        }
    }

    /// <summary>
    /// Among the four combination sales that can show and have a gift, the one with the latest
    /// startTime wins. On equal times the one checked earlier (clock, package, sofa, tea) stays,
    /// since the comparison is strict. The daily gift is used only when none of them qualifies, and
    /// the result is null when nothing applies.
    /// </summary>
    public DiamondPayItem promotionGift
    {
        get
        {
            DiamondPayItem item = null;
            long tempStartTime = long.MinValue;
            if (PromotionCombinationClockSale.Instance.CanShow  && PromotionCombinationClockSale.Instance.Gift != null && PromotionCombinationClockSale.Instance.GetController().GetUserModel().startTime > tempStartTime)
            {
                item = PromotionCombinationClockSale.Instance.Gift;
                tempStartTime = PromotionCombinationClockSale.Instance.GetController().GetUserModel().startTime;
            }
            if (PromotionCombinationPackageSale.Instance.CanShow && PromotionCombinationPackageSale.Instance.Gift != null && PromotionCombinationPackageSale.Instance.GetController().GetUserModel().startTime > tempStartTime)
            {
                item = PromotionCombinationPackageSale.Instance.Gift;
                tempStartTime = PromotionCombinationPackageSale.Instance.GetController().GetUserModel().startTime;
            }
            if (PromotionCombinationSofaSale.Instance.CanShow && PromotionCombinationSofaSale.Instance.Gift != null && PromotionCombinationSofaSale.Instance.GetController().GetUserModel().startTime > tempStartTime)
            {
                item = PromotionCombinationSofaSale.Instance.Gift;
                tempStartTime = PromotionCombinationSofaSale.Instance.GetController().GetUserModel().startTime;
            }
            if (PromotionCombinationTeaSale.Instance.CanShow && PromotionCombinationTeaSale.Instance.Gift != null && PromotionCombinationTeaSale.Instance.GetController().GetUserModel().startTime > tempStartTime)
            {
                item = PromotionCombinationTeaSale.Instance.Gift;
                tempStartTime = PromotionCombinationTeaSale.Instance.GetController().GetUserModel().startTime;
            }

            if (item == null && PromotionDaily.Instance.CanShow)
            {
                item = PromotionDaily.Instance.CurrentGift;
            }
            return item;
        }
    }

    /// <summary>
    /// Uns the fold.
    /// </summary>
    public void UnFold()
    {
        // The list is rebuilt and the unfold logged only when the folded state actually changes,
        // so a second call does nothing.
        bool beforeFold = FoldUI;
        _foldUI = false;
        if (beforeFold != FoldUI)
        {
            UpdateList();
            if (!FoldUI)
            {
                Tracker.Instance.Track("shop", new string[] { "UnFoldUI", _info.paySourceVia.ToString() });
            }
        }
    }

    #region IAP

    /// <summary>
    /// Starts the buy.
    /// </summary>
    /// <param name="buyItem">Buy item.</param>
    public void StartBuy(DiamondShopItem buyItem)
    {
        // All shop buttons are disabled first, then the bought item's own buttons are set to
        // loading, so the later call wins for those buttons.
        IsBuying = true;
        UIButtonStatusHandle[] btns = GetComponentsInChildren<UIButtonStatusHandle>();
        if (btns != null)
        {
            for (int i = 0; i < btns.Length; i++)
            {
                btns[i].SetStatus(UIButtonStatus.disenable);
            }
        }
        UIButtonStatusHandle[] bBtns = buyItem.gameObject.GetComponentsInChildren<UIButtonStatusHandle>();
        if (bBtns != null)
        {
            for (int i = 0; i < bBtns.Length; i++)
            {
                bBtns[i].SetStatus(UIButtonStatus.loading);
            }
        }
    }

    /// <summary>
    /// Finisheds the buy.
    /// </summary>
    public void FinishedBuy()
    {
        IsBuying = false;
        // The shop is closed before its buttons are re-enabled.
        OnClose();
        UIButtonStatusHandle[] btns = GetComponentsInChildren<UIButtonStatusHandle>();
        if (btns != null)
        {
            for (int i = 0; i < btns.Length; i++)
            {
                btns[i].SetStatus(UIButtonStatus.enable);
            }
        }
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // The gift area stays hidden until UpdateList finds a gift to show.
        Rect_Gift.gameObject.SetActive(false);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // _info must be set before UpdateList, which reads it throughout.
        _info = this._popupPanelAnimInfo.data as DiamondShopBoxInfo;
        Tracker.Instance.Track("shop", new string[] { "EntryShop", _info.paySourceVia.ToString() });
        Singleton<PromotionManager>.Instance.CheckToOpen(PromotionCheckPoint.DiamondShop);
        UpdateList();
    }

    /// <summary>
    /// Updates the list.
    /// </summary>
    public void UpdateList()
    {
        DiamondPayConfig diamondPayConfig = DiamondPayConfig.Current;
        if (diamondPayConfig == null || _info.shopItemList == null)
        {
            MTDebug.LogError("[DiamondShopBox] diamondPayConfig == null || _info.shopItemList == null");
            return;
        }

        saveMoneyActivityController = Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney, false);
        List<DiamondPayItem> showList = new List<DiamondPayItem>();
        int show_item_num = 6; // 最大个数
        // Worked slot counts: folded with only the savings pot gives 6-2 = 4, then minus 1 = 3;
        // with only a promotion also 3; with both, 6-2-2 = 2, minus 1 = 1; unfolded keeps 6.
        if (FoldUI)
        {
            if (savingPot)
            {
                // 存钱罐类型为1*2
                show_item_num -= 2;
            }
            if (canShowPromotionGift)
            {
                // 促销道具类型为1*2
                show_item_num -= 2;
            }
            // 折叠UI降低一行
            show_item_num -= (show_item_num == 6 ? 0 : 1);
        }
        if (savingPot)
        {
            GameObject savingPotItem = Rect_Normail.Find("savingPotItem").gameObject;
            savingPotItem.SetActive(true);
            Rect_Normail.Find("savingPotItem_0").gameObject.SetActive(true);
            string saveMoneyProductID = SaveMoneyActivityController.IAP_KEY_TARGET;
            // The savings target product goes first if present and a slot is free; the remaining
            // items then fill what is left, in list order.
            foreach (DiamondPayItem item in _info.shopItemList)
            {
                if (show_item_num <= 0) break;
                if (item.iapKey == saveMoneyProductID)
                {
                    show_item_num--;
                    showList.Add(item);
                    break;
                }
            }
            foreach (DiamondPayItem item in _info.shopItemList)
            {
                if (show_item_num <= 0) break;
                if (item.iapKey != saveMoneyProductID)
                {
                    show_item_num--;
                    showList.Add(item);
                }
            }
            // savingPotItem消耗2个位置
            DiamondShopItemSavePot savingPotComp = savingPotItem.GetComponent<DiamondShopItemSavePot>();
            // The pot widget itself uses the IAP_KEY item, separate from the IAP_KEY_TARGET
            // product listed above.
            IAPItem iapItem = IAPConfig.Current.GetIAPItemByKey(SaveMoneyActivityController.IAP_KEY);
            savingPotComp.UpdateDiamondPayItem(this, iapItem.iapID, iapItem.iapKey, _info.paySourceVia);
            savingPotComp.InitSavePot(saveMoneyActivityController);
        }
        else
        {
            Rect_Normail.Find("savingPotItem").gameObject.SetActive(false);
            Rect_Normail.Find("savingPotItem_0").gameObject.SetActive(false);
            // Without the pot, the slots are filled from the start of the list in order.
            foreach (DiamondPayItem item in _info.shopItemList)
            {
                if (show_item_num <= 0) break;
                show_item_num--;
                showList.Add(item);
            }
        }
        // Slots beyond the chosen items are hidden; filled slots receive their item.
        for (int i = 0; i < items.Length; i++)
        {
            if (i < showList.Count)
            {
                items[i].UpdateDiamondPayItem(this, showList[i], _info.paySourceVia);
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }

        }
        // The More button appears while fewer than six items are listed.
        MoreBtn.SetActive(showList.Count < 6);
        DiamondPayItem giftItem = promotionGift;
        int _count = (giftItem == null ? 0 : 1);
        if (giftItem != null)
        {
            Rect_Gift.gameObject.SetActive(true);
            promotionCominationSaleItem.gameObject.SetActive(false);
            promotionDailyGiftItem.gameObject.SetActive(false);
            // Both gift widgets were hidden just above. The daily widget is used when the gift is
            // the daily promotion's current gift; otherwise the combination widget is used when
            // the gift matches one of the four combination gifts.
            if (PromotionDaily.Instance.CurrentGift == giftItem)
            {
                promotionDailyGiftItem.gameObject.SetActive(true);
                promotionDailyGiftItem.UpdateDiamondPayItem(this, giftItem, _info.paySourceVia);
            }
            else if (giftItem == PromotionCombinationTeaSale.Instance.Gift || giftItem == PromotionCombinationClockSale.Instance.Gift || giftItem == PromotionCombinationPackageSale.Instance.Gift || giftItem == PromotionCombinationSofaSale.Instance.Gift)
            {
                promotionCominationSaleItem.gameObject.SetActive(true);
                promotionCominationSaleItem.UpdateDiamondPayItem(this, giftItem, _info.paySourceVia);
            }
        }

        // The gift area is 576 wide with a gift and -20 without; the background may reach 1730
        // with a gift and 1550 without.
        int Rect_Gift_Width = _count * 596 - 20;
        int max_width = _count == 0 ? 1550 : 1730;

        int normail_grid_width = 20;
        int normail_row = 0;

        if (savingPot)
        {
            int tempSavingPotItemCount = (showList.Count + 2);
            // Items stack two per column and the pot takes two places: with the pot and 3 items, 5
            // places give 3 columns; without the pot, 6 items also give 3 columns.
            normail_row = tempSavingPotItemCount / 2 + (tempSavingPotItemCount % 2);
        }
        else
        {
            int tempItemCount = (showList.Count);
            normail_row = tempItemCount / 2 + (tempItemCount % 2);
        }

        // Each column is 437 wide, less a final gap of 20, so 3 columns give 1291.
        int Rect_Normail_width = normail_row * 437 - 20;

        Rect_Gift.sizeDelta = new Vector2(Rect_Gift_Width, Rect_Gift.sizeDelta.y);
        Rect_Normail.sizeDelta = new Vector2(Rect_Normail_width, Rect_Normail.sizeDelta.y);

        // Example: gift 576 + items 1291 + 20 = 1887 for the grid; adding 65 gives 1952, above
        // 1730, so scrolling turns on and the background is capped at 1730. Without a gift and
        // with 3 columns: -20 + 1291 + 20 = 1291, plus 65 is 1356, within 1550, so there is no
        // scrolling.
        int width = Rect_Gift_Width + Rect_Normail_width + normail_grid_width;
        Rect_Grid.sizeDelta = new Vector2(width, Rect_Grid.sizeDelta.y);
        width += 65;
        if (width > max_width)
        {
            scrollRect.horizontal = true;
            width = max_width;
        }
        else
        {
            scrollRect.horizontal = false;
        }
        BgRect.sizeDelta = new Vector2(width, BgRect.sizeDelta.y);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape()) return false;
        // During a purchase, Escape is still reported as handled but the shop stays open.
        if (!IsBuying)
        {
            OnClose();
        }
        return true;
    }

    private void OnClose()
    {
        // When the shop was opened from another panel, that panel is shown again in Recover mode
        // with the stored data, cast to the type it expects, before the shop hides.
        if (_info.backType != null)
        {
            if (_info.backType == typeof(EnergyBox))
            {
                PopupPanelManager.Current.ShowEnergyBox((EnergyBoxInfo)_info.data, PopupPanelWayType.Recover);
            }
            else if (_info.backType == typeof(PropBuyBox))
            {
                PopupPanelManager.Current.ShowPropBuyBox((PropBuyInfo)_info.data, PopupPanelWayType.Recover);
            }
            else if (_info.backType == typeof(TimeSpeedUpBox))
            {
                PopupPanelManager.Current.ShowTimeSpeedUpBox((string)_info.data, PopupPanelWayType.Recover, null);
            }
            else if (_info.backType == typeof(MorePropBuyPanel))
            {
                PopupPanelManager.Current.ShowMorePropBuyBox((PropBuyInfo)_info.data, PopupPanelWayType.Recover);
            }
        }
        PopupPanelManager.Current.HideDiamondShopBox(this);
    }

    public void ClickClose()
    {
        // Logs the close before taking the shared close path.
        Tracker.Instance.Track("shop", new string[] { "ClickClose", _info.paySourceVia.ToString() });
        OnClose();
    }
}
