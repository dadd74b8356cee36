/*
 * Picks one of three gold reward icons by amount and loads it from Resources, logging an error and
 * returning null when the sprite is missing.
 */
using System;
using UnityEngine;

public class DailyBonusBoxGoldRewardVisualCtrl : IDisposable
{
    private static int _rangeMin = 39;

    private static int _rangeMax = 99;

    private static string _goldSpriteRecsPath = "Icons/GoldIcon";

    public static Sprite CreateGoldImage(int goldNum)
    {
        Sprite sprite = Resources.Load<Sprite>(GetGoldImagePath(goldNum));

        if (sprite == null)
        {
            MTDebug.LogErrorFormat(Color.red, "[DailyBonusBoxGoldRewardVisualCtrl].CreateGoldImage 加载金币奖励图片失败 path={0}", GetGoldImagePath(goldNum));
        }

        return sprite;
        
    }

    /// <summary>
    /// Tiers: 39 or less gives 1, 40 to 99 gives 2, and 100 or more gives 3; so 50 gold loads
    /// "Icons/GoldIcon2".
    /// </summary>
    private static int GetGoldSpriteID(int goldNum)
    {
        int spriteID = 1;
        if (goldNum <= _rangeMin)
        {
            spriteID = 1;
        }
        else if(goldNum <= _rangeMax)
        {
            spriteID = 2;
        }
        else
        {
            spriteID = 3;
        }

        return spriteID;
    }

    private static string GetGoldImagePath(int goldNum)
    {
        return _goldSpriteRecsPath + GetGoldSpriteID(goldNum);
    }

    public void Dispose()
    {
        // The path is static and shared by all callers, so disposing an instance keeps it at its default.
        _goldSpriteRecsPath = "Icons/GoldIcon";
    }
}
