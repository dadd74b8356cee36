/*
 * Lazily created singleton that loads the DiamondPay config table and sorts entries by SaleType
 * into plain pay items (0), graded gift items (1), feature gifts (2) and activity gifts (3).
 * Graded gifts are stored per grade as a two-slot low/high array, with grade 0 kept separately.
 * The lowest and highest non-zero grades are tracked so lookups can clamp to them. Init must run
 * before any lookup, since the lookups iterate collections it creates. GetPayItem searches every
 * group by IAP key, and the grade lookups clamp or step through the grade map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using QuabeRex;
using QuabeRex.Utils;

public class DiamondPayConfig
{
    static DiamondPayConfig _instance;
    public List<DiamondPayItem> diamondPayItems;
    public List<DiamondPayItem> featureGiftItems;
    public List<DiamondPayItem> activityGiftItems;
    DiamondPayItem Grade0GiftDiamondPayItem;
    public Dictionary<int, DiamondPayItem[]> GradeGiftDiamondPayItems;
    /// <summary>
    /// These start as sentinels and change only when Init meets a non-zero graded gift. They stay
    /// at the sentinels if there are none.
    /// </summary>
    int maxGrade = int.MinValue;
    int minGrade = int.MaxValue;

    private DiamondPayConfig()
    { }

    /// <summary>
    /// Created on first access. The private constructor leaves every collection null until Init
    /// runs.
    /// </summary>
    public static DiamondPayConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DiamondPayConfig();
            }
            return _instance;
        }
    }
    public void Init()
    {
        string name = DiamondPayEnumsFileEnum.DiamondPay.ToString();
        Dictionary<string, MTJSONObject> diamondTable = null;
        diamondTable = GameConfig.GetConfigCompeleteScene(name);
        if (diamondTable != null)
        {
            // Extra objects are only logged. Just the first enumerated entry is read.
            if (diamondTable.Count != 1)
            {
                MTDebug.LogError("DiamondPayConfig::Init: Config should has only one object.");
            }
            Dictionary<string, MTJSONObject>.Enumerator enumerator = diamondTable.GetEnumerator();
            enumerator.MoveNext();
            var diamondDataList = enumerator.Current.Value.dict;

            if (diamondDataList.Count > 0)
            {
                diamondPayItems = new List<DiamondPayItem>(diamondDataList.Count);
                featureGiftItems = new List<DiamondPayItem>();
                activityGiftItems = new List<DiamondPayItem>(); 
                GradeGiftDiamondPayItems = new Dictionary<int, DiamondPayItem[]>();
                enumerator = diamondDataList.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var siDiamond = enumerator.Current.Value.dict;
                    DiamondPayItem diamondPayItem = new DiamondPayItem(siDiamond);

                    // Items whose SaleType is not 0 to 3 are built but kept in no list, so
                    // GetPayItem cannot find them.
                    if (siDiamond["SaleType"].i == 0)
                    {
                        diamondPayItems.Add(diamondPayItem);
                    }
                    else if (siDiamond["SaleType"].i == 1)
                    {
                        float priceLevel = siDiamond["PriceLevel"].f;
                        int grade = diamondPayItem.Grade;
                        int gradeLevel = diamondPayItem.GradeLevel;
                        if (grade == 0)
                        {
                            this.Grade0GiftDiamondPayItem = diamondPayItem;
                        }
                        else
                        {
                            if (!GradeGiftDiamondPayItems.ContainsKey(grade))
                            {
                                // Slot 0 holds the normal item and slot 1 the high-level one,
                                // matching highLevel ? 1 : 0 in the lookups. GradeLevel must
                                // therefore be 0 or 1.
                                GradeGiftDiamondPayItems.Add(grade, new DiamondPayItem[2]);
                            }
                            // A later item with the same grade and level overwrites the earlier
                            // one. An unfilled slot stays null.
                            GradeGiftDiamondPayItems[grade][gradeLevel] = diamondPayItem;

                            if(grade > maxGrade)
                            {
                                maxGrade = grade;
                            }
                            if(grade < minGrade)
                            {
                                minGrade = grade;
                            }
                        }
                    }
                    else if (siDiamond["SaleType"].i == 2)
                    {
                        featureGiftItems.Add(diamondPayItem);
                    }
                    else if (siDiamond["SaleType"].i == 3)
                    {
                        activityGiftItems.Add(diamondPayItem);
                    }
                }

                // Orders plain pay items by ascending order value.
                diamondPayItems.Sort((DiamondPayItem x, DiamondPayItem y) =>
                {
                    if (x.order < y.order)
                        return -1;
                    return 1;
                });
            }
            else
            {
                MTDebug.LogError("DiamondPayConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("DiamondPayConfig::Init: Config is null.");
        }
    }

    public DiamondPayItem GetPayGiftItemByGrace(int grade, bool highLevel = false)
    {
        // Grade 0 skips clamping and returns the separate item, which is null if none was
        // configured.
        if (grade == 0)
        {
            return Grade0GiftDiamondPayItem;
        }
        else
        {
            // Clamps into the configured range: with grades 1 to 5, grade 9 becomes 5 and grade -2
            // becomes 1. A grade inside the range but absent from the map returns null.
            if (grade > maxGrade)
            {
                grade = maxGrade;
            }
            if (grade < minGrade)
            {
                grade = minGrade;
            }
            if (GradeGiftDiamondPayItems.ContainsKey(grade))
            {
                return GradeGiftDiamondPayItems[grade][highLevel? 1 : 0];
            }
            else
            {
                return null;
            }
        }
    }

    public DiamondPayItem GetPayGiftItemNextGrace(int grade, bool highLevel = false)
    {
        // At or above the top grade, it returns the top grade's item. Otherwise it steps up one:
        // grade 2 gives grade 3's item, or the clamped lookup if 3 is absent. Starting from -1
        // reaches 0 and so returns the grade 0 item.
        if(grade >= maxGrade)
        {
            return GetPayGiftItemByGrace(maxGrade, highLevel);
        }
        grade++;
        if (GradeGiftDiamondPayItems.ContainsKey(grade))
        {
            return GradeGiftDiamondPayItems[grade][highLevel ? 1 : 0];
        }
        else
        {
            return GetPayGiftItemByGrace(grade, highLevel);
        }
    }

    public DiamondPayItem GetPayGiftItemPreviousGrace(int grade, bool highLevel = false)
    {
        // At or below the bottom grade, it returns the bottom grade's item. Otherwise it steps
        // down one: with grades 1 to 5, grade 3 gives grade 2's item.
        if (grade <= minGrade)
        {
            return GetPayGiftItemByGrace(minGrade, highLevel);
        }
        grade--;
        if (GradeGiftDiamondPayItems.ContainsKey(grade))
        {
            return GradeGiftDiamondPayItems[grade][highLevel ? 1 : 0];
        }
        else
        {
            return GetPayGiftItemByGrace(grade, highLevel);
        }
    }

    /// <summary>
    /// Searches plain items, then the grade 0 item, the graded slots, feature gifts and activity
    /// gifts. The first exact key match wins, and null means no group has the key. Null slots are
    /// skipped in the graded arrays.
    /// </summary>
    public DiamondPayItem GetPayItem(string iapKey)
    {
        foreach (var item in diamondPayItems)
        {
            if(item.iapKey == iapKey)
            {
                return item;
            }
        }
        
        if(Grade0GiftDiamondPayItem != null && Grade0GiftDiamondPayItem.iapKey == iapKey)
        {
            return Grade0GiftDiamondPayItem;
        }

        foreach (var item in GradeGiftDiamondPayItems.Values)
        {
            for (int i = 0; i < item.Length; i++)
            {
                if (item[i] != null && item[i].iapKey == iapKey)
                {
                    return item[i];
                }
            }
        }

        foreach(var item in featureGiftItems)
        {
            if (item.iapKey == iapKey)
            {
                return item;
            }
        }

        foreach (var item in activityGiftItems)
        {
            if (item.iapKey == iapKey)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Works only in cheat mode. An empty value becomes "99", which is then applied to the grade 0
    /// item and every graded slot.
    /// </summary>
    public void Cheat_ScaleColdDownTime(string coldDownTime)
    {
        if (GameManager.Instance.IsCheat)
        {
            if (String.IsNullOrEmpty(coldDownTime))
            {
                coldDownTime = "99";
            }

            this.Grade0GiftDiamondPayItem.SetIntervalTime(coldDownTime);

            foreach (var item in GradeGiftDiamondPayItems.Values)
            {
                for (int i = 0; i < item.Length; i++)
                {
                    item[i].SetIntervalTime(coldDownTime);
                }
            }
        }
    }
}
