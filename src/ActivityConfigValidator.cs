/*
 * Validates a JSON activity config by loading it into one shared ActivityConfig instance. It then
 * runs a common check and a type-specific check chosen by the config's Type string. The static
 * constructor maps the time-limited decor type and the four combination-sale types to their
 * validators, and a type with no entry passes. Because _tempConfig is reused, every call
 * overwrites it, and it keeps the last config checked.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// ActivityConfig校验器
/// </summary>
public static class ActivityConfigValidator
{
    private static Dictionary<string, Func<ActivityConfig, bool>> _validatorDict;
    /// <summary>
    /// Reused by every IsValid call instead of allocating, so overlapping calls would share one
    /// instance.
    /// </summary>
    private static ActivityConfig _tempConfig = new ActivityConfig();
    static ActivityConfigValidator()
    {
        _validatorDict = new Dictionary<string, Func<ActivityConfig, bool>>();
        _validatorDict[ActivityType.TimeLimitedDecor.ToString()] = TimeLimitedDecorActivityValidator;
        _validatorDict[ActivityType.Combination_Sofa_Sale.ToString()] = CombinationSaleActivityValidator;
        _validatorDict[ActivityType.Combination_Tea_Sale.ToString()] = CombinationSaleActivityValidator;
        _validatorDict[ActivityType.Combination_Clock_Sale.ToString()] = CombinationSaleActivityValidator;
        _validatorDict[ActivityType.Combination_Package_Sale.ToString()] = CombinationSaleActivityValidator;
    }

    /// <summary>
    /// 合法性校验
    /// </summary>
    public static bool IsValid(MTJSONObject configJson)
    {
        // 通用校验
        _tempConfig.DeserializeFromJson(configJson);
        if (!CommonValidator(_tempConfig))
        {
            return false;
        }

        Func<ActivityConfig, bool> validator = null;
        // The key is the Type string, which must equal an ActivityType enum name exactly to find a
        // validator.
        bool bRet = _validatorDict.TryGetValue(_tempConfig.Type, out validator);
        if (bRet)
        {
            return (validator(_tempConfig));
        }

        // Types with no registered validator are accepted once the common check passes.
        return true;
    }

    /// <summary>
    /// 通用校验
    /// </summary>
    private static bool CommonValidator(ActivityConfig config)
    {
        // Always returns true, so only the type-specific validators can reject a config.
        return true;
    } 

    /// <summary>
    /// 装饰活动配置合法性校验
    /// </summary>
    private static bool TimeLimitedDecorActivityValidator(ActivityConfig config)
    {
        if (config.UnlockHouseIds == null || config.UnlockHouseIds.Length == 0)
        {
            MTDebug.LogError("#限时装饰# 非法活动配置, UnlockHouseIds为空");
            return false;
        }

        return true;
    }

    /// <summary>
    /// 套装促销活动配置合法性校验
    /// </summary>
    private static bool CombinationSaleActivityValidator(ActivityConfig config)
    {
        // The checks run in order: IAP key not empty, title key not empty, then the IAP key
        // present in DiamondPayConfig. The first failure logs and returns false.
        if (String.IsNullOrEmpty(config.PromotionSaleIAPKey))
        {
            MTDebug.LogError("#新系列促销# 非法活动配置, 促销标题为空");
            return false;
        }

        if (String.IsNullOrEmpty(config.PromotionSaleTitleKey))
        {
            MTDebug.LogError("#新系列促销# 非法活动配置, 为空");
            return false;
        }

        string iapKey = config.PromotionSaleIAPKey;
        // Depends on DiamondPayConfig.Current.Init having run, because GetPayItem iterates the
        // lists that Init builds.
        if (DiamondPayConfig.Current.GetPayItem(iapKey) == null)
        {
            MTDebug.LogError("#新系列促销# 非法活动配置, 配置表中没有该IAPKey: " + iapKey);
            return false;
        }

        return true;
    }
}
