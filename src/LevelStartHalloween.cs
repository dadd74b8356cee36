/*
 * Runs the base show effect for a Halloween start box, then, for a Halloween activity level whose
 * user model exists, rewrites the level title as period and win count, both shown one-based.
 */
using UnityEngine;
using System;
using QuabeRex;
using QuabeRex.Utils;

public class LevelStartHalloween : LevelStartBase
{
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        LevelStatus curLevelStatus = QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(LevelStartBase._levelid);
        if (curLevelStatus.IsHalloweenActivityLevel())
        {
            ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.Halloween_Event_A);
            if (controller != null && controller.GetUserModel() != null)
            {
                HalloweenActivityUserModel userModel = controller.GetUserModel() as HalloweenActivityUserModel;
                // Both values are zero-based in the model, so period 0 with winCount 2 displays as
                // "1-3".
                this.levelTitle._arg = (userModel.period + 1) + "-" + (userModel.winCount + 1);
                this.levelTitle.Refresh();
            }
        }
    }

    protected override LevelSkinType GetLevelSkinType()
    {
        return LevelSkinType.Halloween;
    }

    public override Type GetStartBoxType()
    {
        return typeof(LevelStartHalloween);
    }
}
