/*
 * Fills a combination-sale shop entry with badges, a per-sale icon prefab, the discount label, the
 * diamond amount and up to four other reward slots. The override reuses the base setup for ID,
 * key, price and pay source, then builds the icon. It then hands the reward list to
 * UpdateAwardItems, which picks a slot layout from the number of non-diamond rewards through
 * GetVisibleAwardItemViews. The icon object is kept between updates and is rebuilt only when the
 * item's icon name changes.
 */
using UnityEngine;
using QuabeRex.Utils;
using UnityEngine.UI;
using System.Collections.Generic;

public class DiamondShopItemCombinationSale : DiamondShopItem
{
    [SerializeField]
    private Transform _transIconContainer;

    [SerializeField]
    private Text _textDiamondCount;

    [SerializeField]
    private UITextLanguage _textDiscount;

    [SerializeField]
    private GameObject _awardItemGroup1;

    [SerializeField]
    private GameObject _awardItemGroup2;

    [SerializeField]
    private List <SystemAwardItemView> _awardItemViews = new List<SystemAwardItemView>();

    private List <SystemAwardItemView> _visibleAwardItemViews = new List<SystemAwardItemView>();

    private GameObject _iconObj;

    public override void UpdateDiamondPayItem(DiamondShopBox _diamondShopBox, DiamondPayItem item, PaySourceVia paySourceVia)
    {
        UpdateDiamondPayItem(_diamondShopBox, item.iapId, item.iapKey, paySourceVia);
        hotIcon.SetActive(item.special == 1);
        bestValueIcon.SetActive(item.special == 2);
        // Unlike the base class, limitedIcon is used here without a null check, so it must be
        // assigned.
        limitedIcon.SetActive(item.special == 3);

        #region Icon

        string prefabName = null;

        // The prefab path depends on the icon-name prefix. Tea and Sofa icons load a prefab named
        // after the icon plus "Shop", while Package and Clock icons load a prefab with the icon
        // name itself.
        if (item.icon.StartsWith("ASetofNewSales_TeaIcon"))
        {
            prefabName = string.Format("Assets/Art/AbResources/Activity/ASetofNewSales_Tea/{0}Shop.prefab", item.icon);
        }
        else if (item.icon.StartsWith("ASetofNewSales_SofaIcon"))
        {
            prefabName = string.Format("Assets/Art/AbResources/Activity/ASetofNewSales_Sofa/{0}Shop.prefab", item.icon);
        }
        else if (item.icon.StartsWith("ASetofNewSales_PackageIcon"))
        {
            prefabName = string.Format("Assets/Art/AbResources/Activity/ASetofNewSales_Package/{0}.prefab", item.icon);
        }
        else if (item.icon.StartsWith("ASetofNewSales_ClockIcon"))
        {
            prefabName = string.Format("Assets/Art/AbResources/Activity/ASetofNewSales_Clock/{0}.prefab", item.icon);
        }

        // The spawned icon is renamed to item.icon below, so a matching name means the current
        // icon can be reused. Any other name destroys the old icon first.
        if (_iconObj != null
            && _iconObj.name != item.icon)
        {
            DestroyObject(_iconObj);
            _iconObj = null;
        }

        if (_iconObj == null)
        {
            _iconObj = AssetUtility.InstantiatePrefab(prefabName, true, true, true);
            _iconObj.transform.SetParent(_transIconContainer);

            _iconObj.transform.localPosition = Vector3.zero;
            _iconObj.transform.localScale = Vector3.one;
            _iconObj.transform.localRotation = Quaternion.identity;

            _iconObj.name = item.icon;
        }
        
        #endregion

        Text_name.langKeyTail = item.iapKey;
        _textDiscount.arg = item.GetOffStr();

        UpdateAwardItems(item);
    }

    private void UpdateAwardItems(DiamondPayItem item)
    {
        // The diamond reward feeds the diamond count text and is left out of awardCount. If
        // several diamond entries exist, the last one wins.
        int awardCount = 0;
        for (int i = 0; i < item.awardItems.Count; i++)
        {
            SystemAwardItem awardItem = item.awardItems[i];
            if (awardItem.type == SysteItemType.Diamond)
            {
                _textDiamondCount.text = awardItem.numToString();
            }
            else
            {
                awardCount++;
            }
        }

        List<SystemAwardItemView> visibleSystemAwardItemViews = GetVisibleAwardItemViews(awardCount);
        // Group 1 holds slot 0 and group 2 holds slot 2, so one reward shows only group 1 while
        // two or more rewards show both groups. _awardItemViews needs at least three entries for
        // this line.
        _awardItemGroup1.SetActive(visibleSystemAwardItemViews.Contains(_awardItemViews[0]));
        _awardItemGroup2.SetActive(visibleSystemAwardItemViews.Contains(_awardItemViews[2]));

        // Every slot is hidden first, so slots left over from a previous item stay off.
        for (int i = 0; i < _awardItemViews.Count; i++)
        {
            _awardItemViews[i].gameObject.SetActive(false);
        }

        int usedDisplayCount = 0;
        for (int i = 0; i < item.awardItems.Count; i++)
        {
            SystemAwardItem awardItem = item.awardItems[i];
            if (awardItem.type == SysteItemType.Diamond) continue;

            // usedDisplayCount walks the chosen slots in reward order and skips diamonds. For
            // example, rewards [Diamond, A, B] put A in slot 0 and B in slot 2.
            SystemAwardItemView itemView = visibleSystemAwardItemViews[usedDisplayCount];
            itemView.UpdateView(awardItem);
            itemView.gameObject.SetActive(true);

            var iconTransform = itemView.transform.Find("PropIcon") as RectTransform;
            if (iconTransform != null)
            {
                // Unlimited-energy icons get a shorter box of 105 by 80, while other rewards get
                // 105 by 123.
                iconTransform.sizeDelta = awardItem.type == SysteItemType.UnlimitEnergy
                    ? new Vector2(105, 80)
                    : new Vector2(105, 123);
            }

            usedDisplayCount++;
        }
    }

    /// <summary>
    /// 获取不同道具总数下展示的道具视图.
    /// </summary>
    /// <param name="awardCount"></param>
    /// <returns></returns>
    private List<SystemAwardItemView> GetVisibleAwardItemViews(int awardCount)
    {
        // One list is reused and cleared on each call, so the returned list stays valid only until
        // the next call. Counts 1 to 4 map to slots 0; 0,2; 0,2,3; and 0 to 3. Any other count
        // returns an empty list.
        _visibleAwardItemViews.Clear();

        if (awardCount == 1)
        {
            _visibleAwardItemViews.Add(_awardItemViews[0]);
        }
        else if (awardCount == 2)
        {
            _visibleAwardItemViews.Add(_awardItemViews[0]);
            _visibleAwardItemViews.Add(_awardItemViews[2]);
        }
        else if (awardCount == 3)
        {
            _visibleAwardItemViews.Add(_awardItemViews[0]);
            _visibleAwardItemViews.Add(_awardItemViews[2]);
            _visibleAwardItemViews.Add(_awardItemViews[3]);
        }
        else if (awardCount == 4)
        {
            _visibleAwardItemViews.Add(_awardItemViews[0]);
            _visibleAwardItemViews.Add(_awardItemViews[1]);
            _visibleAwardItemViews.Add(_awardItemViews[2]);
            _visibleAwardItemViews.Add(_awardItemViews[3]);
        }

        return _visibleAwardItemViews;
    }
}
