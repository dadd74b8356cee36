/*
 * Reports the tea combination sale's opening level as the Level of its config, or 0 when
 * ActivityManager returns no config for that type.
 */
using System;
using UnityEngine;
using QuabeRex;

public partial class PromotionCombinationTeaSale : IPromotion
{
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
}
