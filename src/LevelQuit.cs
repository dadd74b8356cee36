/*
 * Runs the in-level quit confirmation popup. Continue, and an escape press the base class allows,
 * close the box with Close. Quit first asks the event checks whether an active event would lose
 * progress from this level. If one would, that event's own warning popup opens and this box closes
 * as if Continue were pressed. Otherwise the level controller is told to quit and the box closes
 * with OK. Before each warning popup is shown, its static quitSource is set to QuitWithMove.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QuabeRex;

public class LevelQuit : PopupPanel
{
    public LevelQuit()
    {

    }

    /// <summary>
    /// Escape acts like Continue. When the base allows it, the box is closed with Close and true
    /// reports that the escape was handled.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        this.OnContinueClick();
        return true;
    }

    public void OnContinueClick()
    {
        PopupPanelManager.Current.HideQuitConfirmBox(this, PopupPanelCloseType.Close);
    }

    /// <summary>
    /// The event check runs before ComfirmQuitGame. When any warning is shown, the level is not
    /// quit, and the choice passes to that warning popup.
    /// </summary>
    public void OnQuitClick()
    {
        if (this.TryShowToastBeforeQuit())
        {
            this.OnContinueClick();
            return;
        }
        LevelController.Current.ComfirmQuitGame();
        PopupPanelManager.Current.HideQuitConfirmBox(this, PopupPanelCloseType.OK);
    }

    /// <summary>
    /// Events are checked in a fixed priority order and the method stops at the first match, so at
    /// most one warning popup opens per call. It returns true when a popup was shown and false when
    /// no event applies.
    /// </summary>
    private bool TryShowToastBeforeQuit()
    {
        GuitarStreakActivityController guitarStreakController = Singleton<ActivityManager>.Instance.GetController<GuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak, false);
        // The guitar streak warns only when awards can be earned at the current level status and
        // the controller reports a streak count above zero. A count of zero means there is nothing
        // to lose.
        if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_GuitarStreak, Singleton<GameManager>.Instance.CurrLevelStatus) && (guitarStreakController != null) && (guitarStreakController.GetStreakCount(true) > 0))
        {
            // quitSource is a static field, so it must be set before the popup is shown for the
            // popup to read it.
            GuitarStreakPomptAddFive.quitSource = GuitarStreakPomptAddFive.QuitSource.QuitWithMove;
            PopupPanelManager.Current.ShowGuitarStreakPomptAddFive();
            return true;
        }
        LuckyStreakActivityController luckyStreakController = Singleton<ActivityManager>.Instance.GetController<LuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak, false);
        if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_LuckyStreak, Singleton<GameManager>.Instance.CurrLevelStatus) && (luckyStreakController != null) && (luckyStreakController.GetStreakCount(true) > 0))
        {
            LuckyStreakPomptAddFive.quitSource = LuckyStreakPomptAddFive.QuitSource.QuitWithMove;
            PopupPanelManager.Current.ShowLuckyStreakPomptAddFive();
            return true;
        }
        // The toy car and baking checks use no controller or counter. Being able to earn that
        // event's awards in this level is enough to trigger the warning.
        if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.ToyCarEvent, Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            ToyCarRacingLevelQuitConfirm.quitSource = ToyCarRacingLevelQuitConfirm.QuitSource.QuitWithMove;
            PopupPanelManager.Current.ShowToyCarRacingLevelQuitConfirm();
            return true;
        }
        if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.HappyCooking, Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            BakeEventLevelQuitConfirm.quitSource = BakeEventLevelQuitConfirm.QuitSource.QuitWithMove;
            PopupPanelManager.Current.ShowBakeEventLevelQuitConfirm();
            return true;
        }
        SnowBallActivityController snowBallController = Singleton<ActivityManager>.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent, false);
        if ((((snowBallController != null) && Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.SnowballEvent, Singleton<GameManager>.Instance.CurrLevelStatus)) && (snowBallController != null)) && (snowBallController.GetSnowLevel(true) > 0))
        {
            SnowBallPomptAddFive.quitSource = SnowBallPomptAddFive.QuitSource.QuitWithMove;
            PopupPanelManager.Current.ShowSnowBallPomptAddFive();
            return true;
        }
        TimeLimitedDecorActivityController decorController = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
        // The decor warning also requires that this level's log has recorded more than zero
        // inspiration.
        if ((((decorController != null) && Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.TimeLimitedDecor, Singleton<GameManager>.Instance.CurrLevelStatus)) && (decorController != null)) && (LevelController.Current.levelLog.inspiration > 0))
        {
            TimeLimitedDecoAddFive.quitSource = TimeLimitedDecoAddFive.QuitSource.QuitWithMove;
            PopupPanelManager.Current.ShowTimeLimitedDecoAddFive();
            return true;
        }
        // No event applies, so OnQuitClick goes on to quit the level.
        return false;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }
}
