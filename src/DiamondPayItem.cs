/*
 * Describes one purchasable gift: its IAP key and id, award items taken from the IAP config,
 * display order, an icon, a reference item for the undiscounted price and, for backpack-type
 * sales, coin output, a price grade and a random interval range. An item is built either from a
 * config row dictionary or from saved JSON. SerializeToJson writes the same keys that
 * DeserializeFromJson reads; num, ComeOutCoins and originalPriceDouble are handled by neither
 * method. The price helpers query the purchase manager lazily and keep the original price once a
 * non-empty string or a non-zero value comes back.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex.Purchase;
using UnityEngine;

[Serializable]
public class DiamondPayItem
{
    public string iapKey;
    public string iapId;
    public List<SystemAwardItem> awardItems;

    public int order;  // 排序
    public int num;  // 额外赠送的钻石数量
    public string icon;   // icon名称
    public int special;   // 特殊礼包 1 是 0 不是

    /// <summary>
    /// Holds an IAP id, not a price; GetOriginalPriceString, GetOriginalPriceDouble and the
    /// fallback in GetOffStr look prices up through it.
    /// </summary>
    public string originalPriceIapId;  // 原价
    public string originalPriceStr;	// 原价价格,无逗号,如"￥6.99"
    public double originalPriceDouble;	// 原价价格,无逗号,如"￥6.99"

    public int ComeOutCoins;
    public int Grade;
    public int GradeLevel;
    public int DurationTime;
    /// <summary>
    /// Bounds for GetIntervalTime, set only by SetIntervalTime or DeserializeFromJson.
    /// </summary>
    private int IntervalTimeStart;
    private int IntervalTimeEnd;

    public DiamondPayItem()
    {
    }

    /// <summary>
    /// Each key read through the indexer must be present, because the Dictionary indexer throws
    /// KeyNotFoundException for a missing key. ComeOutCoins and IntervalTime are read only when
    /// SaleType is 1.
    /// </summary>
    public DiamondPayItem(Dictionary<string, MTJSONObject> date)
    {
        order = date["order"].i;
        iapKey = date["iapKey"].s;
        num = date["num"].i;
        icon = date["icon"].s;
        special = date["special"].i;
        // The DiscountRate column supplies the id of the item whose price counts as the original.
        originalPriceIapId = date["DiscountRate"].s;

        DurationTime = date["DurationTime"].i;
        Grade = Mathf.FloorToInt(date["PriceLevel"].f);

        if (date["SaleType"].i == 1)       // 活动type       1是背包
        {
            ComeOutCoins = date["ComeOutCoins"].i;
            SetIntervalTime(date["IntervalTime"].s);
            float priceLevel = date["PriceLevel"].f;
            Grade = Mathf.FloorToInt(priceLevel);
            // PriceLevel packs a grade and a level: 3.2 gives Grade 3 and floor(32) % 10 - 1 = 1
            // for GradeLevel, while a whole value such as 3.0 gives GradeLevel -1.
            GradeLevel = Mathf.FloorToInt(priceLevel * 10) % 10 - 1;

        }

        // Awards and the store id come from the IAP config; when the key is unknown, both stay
        // null.
        IAPItem sysItem = IAPConfig.Current.GetIAPItemByKey(iapKey);
        if (sysItem != null)
        {
            awardItems = sysItem.awardItems;
            iapId = IAPConfig.Current.GetIAPIDByItem(sysItem);
        }
    }

    public string GetOriginalPriceString()
    {
        // An empty cached string is fetched again on every call, so the string is kept only once
        // the purchase manager returns a non-empty one.
        if (string.IsNullOrEmpty(originalPriceStr) && originalPriceIapId != null)
        {
            originalPriceStr = MTPurchaseManager.Instance.PriceStringOfItem(originalPriceIapId);
        }
        return originalPriceStr;
    }

    public double GetOriginalPriceDouble()
    {
        // Zero also means "not yet fetched", so a real price of 0 is queried again on every call.
        if (originalPriceDouble == 0 && originalPriceIapId != null)
        {
            originalPriceDouble = MTPurchaseManager.Instance.PriceDoubleOfItem(originalPriceIapId);
        }
        return originalPriceDouble;
    }

    /// <summary>
    /// Returns the discount percent as text, rounded up, or "--" when the key is unknown or no pair
    /// of prices can be worked out.
    /// </summary>
    public string GetOffStr()
    {
        string offStr = "--";

        IAPItem sysItem = IAPConfig.Current.GetIAPItemByKey(iapKey);

        if (sysItem != null)
        {
            double priceVal = MTPurchaseManager.Instance.PriceDoubleOfItem(sysItem.iapID);
            double originalPriceVal = GetOriginalPriceDouble();
            if (priceVal > 0 && originalPriceVal > 0)
            {
                // For example, an original of 10.00 and a price of 6.99 give 30.1, which rounds up
                // to "31".
                offStr = ((int)Mathf.Ceil((float)((originalPriceVal - priceVal) / originalPriceVal * 100))).ToString();
            }
            else // 如果获取不到价格数据，则使用配置的默认价格来计算
            {
                // When either store price is missing or zero, the configured defaultPrice of both
                // items is used instead: 9.99 and 4.99 give about 50.05, which becomes "51".
                IAPItem itemConfig = IAPConfig.Current.GetIAPItemByID(originalPriceIapId);
                if (itemConfig != null)
                {
                    float originalDefaultPrice = itemConfig.defaultPrice;
                    offStr = Mathf.CeilToInt((originalDefaultPrice - sysItem.defaultPrice) / originalDefaultPrice * 100).ToString();
                }
            }
        }
        return offStr;
    }

    public bool PriceAvailable()
    {
        //价格获取有问题的都不能开放
        if (MTPurchaseManager.Instance == null || IAPConfig.Current == null)
        {
            return false;
        }

        // A free item counts as available without any store price.
        IAPItem shopItem = IAPConfig.Current.GetIAPItemByID(iapId);
        if (shopItem != null && shopItem.isFree)
        {
            return true;
        }

        // Any other item needs a non-empty store price string for itself and for its
        // original-price item.
        string priceStr = MTPurchaseManager.Instance.PriceStringOfItem(iapId);
        if (string.IsNullOrEmpty(priceStr))
        {
            return false;
        }

        string originalPriceStr = GetOriginalPriceString();
        if (string.IsNullOrEmpty(originalPriceStr))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sums num over the award items of the given type, and a null subType matches every subtype;
    /// two matching items of 100 and 50 give 150.
    /// </summary>
    public int GetAwardNum(SysteItemType type, object subType)
    {
        int result = 0;
        for (int i = 0; i < awardItems.Count; i++)
        {
            SystemAwardItem item = awardItems[i];
            if (item.type == type)
            {
                if (item.subType == subType || subType == null)
                {
                    result += item.num;
                }
            }
        }
        return result;
    }

    public void SetIntervalTime(string IntervalTimeStr) 
    {
        if (string.IsNullOrEmpty(IntervalTimeStr))
        {
            return;
        }
        // Format is "start~end": "5~10" sets 5 and 10, and "7" sets both to 7. A part that fails
        // to parse leaves its bound unchanged, and a string with more than one '~' changes
        // nothing.
        string[] IntervalTimes = IntervalTimeStr.Split('~');

        if (IntervalTimes.Length==1)
        {
            int time = 0;
            if (Int32.TryParse(IntervalTimes[0], out time))
            {
                IntervalTimeStart = time;
                IntervalTimeEnd = time;
            }
        }
        else if (IntervalTimes.Length==2)
        {
            int time = 0;
            if (Int32.TryParse(IntervalTimes[0], out time))
            {
                IntervalTimeStart = time;
            }
            if (Int32.TryParse(IntervalTimes[1], out time))
            {
                IntervalTimeEnd = time;
            }
        }

    }
    public int GetIntervalTime() 
    {
        // Unity's integer Random.Range leaves out the upper bound, so bounds 5 and 10 give 5 to 9,
        // and equal bounds 7 and 7 give 7.
        return UnityEngine.Random.Range(IntervalTimeStart, IntervalTimeEnd);
    }

    public void DeserializeFromJson(MTJSONObject curJson)
    {
        order = curJson.GetInt("order", 0);
        iapKey = curJson.GetString("iapKey", string.Empty);
        iapId = curJson.GetString("iapId", string.Empty);
        icon = curJson.GetString("icon", string.Empty);
        special = curJson.GetInt("special", 0);
        originalPriceIapId = curJson.GetString("originalPriceIapId", string.Empty);
        originalPriceStr = curJson.GetString("originalPriceStr", string.Empty);

        DurationTime = curJson.GetInt("DurationTime", 0);
        IntervalTimeStart = curJson.GetInt("IntervalTimeStart", 0);
        IntervalTimeEnd = curJson.GetInt("IntervalTimeEnd", 0);
        Grade = curJson.GetInt("Grade", 0);
        GradeLevel = curJson.GetInt("GradeLevel", 0);

        // The award list is rebuilt from the saved array and is not read again from the IAP
        // config.
        awardItems = new List<SystemAwardItem>();
        var awardItemsArray = curJson.Get("awardItems").list;
        for (int i = 0; i < awardItemsArray.Count; i++)
        {
            awardItems.Add(new SystemAwardItem(awardItemsArray[i]));
        }
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject dataObj = MTJSONObject.CreateDict();
        dataObj.Set("order", order ,true);
        dataObj.Set("iapKey", iapKey, true);
        dataObj.Set("iapId", iapId, true);
        dataObj.Set("icon", icon, true);
        dataObj.Set("special", special, true);
        dataObj.Set("originalPriceIapId", originalPriceIapId, true);
        dataObj.Set("originalPriceStr", originalPriceStr, true);
        dataObj.Set("DurationTime", DurationTime, true);
        dataObj.Set("IntervalTimeStart", IntervalTimeStart, true);
        dataObj.Set("IntervalTimeEnd", IntervalTimeEnd, true);
        dataObj.Set("Grade", Grade, true);
        dataObj.Set("GradeLevel", GradeLevel, true);
        MTJSONObject awardItemsArray = MTJSONObject.CreateList();
        for (int i = 0; i < awardItems.Count; i++)
        {
            awardItemsArray.Add(awardItems[i].SerializeToJson());
        }
        dataObj.Set("awardItems", awardItemsArray, true);
        return dataObj;
    }

    public override string ToString()
    {
        return string.Format("order:{0}, iapKey:{1}, iapId:{2}, icon:{3}, special:{4}, originalPriceIapId:{5}, originalPriceStr:{6}, DurationTime:{7}, IntervalTimeStart:{8}, IntervalTimeEnd:{9}, Grade:{10}, GradeLevel:{11}", order, iapKey, iapId, icon, special, originalPriceIapId, originalPriceStr, DurationTime, IntervalTimeStart, IntervalTimeEnd, Grade, GradeLevel);
    }

}
