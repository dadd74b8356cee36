/*
 * Quit-confirm popup for the time-limited decoration activity. On show it writes the level's
 * inspiration count into its text, but only when the activity controller exists and awards can be
 * earned in the current level. The static quitSource, set by callers before showing, decides the
 * buttons. OnClose runs the matching level-controller quit path. KeepPlaying reopens the add-five
 * box after a failed game. Both buttons do nothing while IsShowingOrHiding is true.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class TimeLimitedDecoAddFive : PopupPanel
{
    public enum QuitSource
    {
        QuitWithMove,
        QuitWithoutMove,
        GameFailedQuit
    }

    /// <summary>
    /// Static and not reset here. QuitWithoutMove is handled only by OnClose, which confirms the
    /// quit without a move.
    /// </summary>
    public static QuitSource quitSource = QuitSource.QuitWithMove;

    [SerializeField]
    private UITextLanguage _des;

    public void KeepPlaying()
    {
        if (IsShowingOrHiding())
        {
            return;
        }

        // Hides before the add-five box opens for a failed game.
        PopupPanelManager.Current.HideTimeLimitedDecoAddFive(this);

        if (quitSource == QuitSource.GameFailedQuit)
        {
            PopupPanelManager.Current.ShowAdd5Box(false);
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        TimeLimitedDecorActivityController controller = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
        if (controller != null)
        {
            if (Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.TimeLimitedDecor, Singleton<GameManager>.Instance.CurrLevelStatus))
            {
                _des.arg = LevelController.Current.levelLog.inspiration.ToString();
            }
        }
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }

        switch (quitSource)
        {
            case QuitSource.QuitWithoutMove:
                LevelController.Current.ComfirmQuitGameWithoutMove();
                break;

            case QuitSource.GameFailedQuit:
                LevelController.Current.OnAddFiveLevelHide();
                break;
            case QuitSource.QuitWithMove:
                LevelController.Current.ComfirmQuitGame();
                break;
        }

        // The panel hides after the quit action for the current source has run.
        PopupPanelManager.Current.HideTimeLimitedDecoAddFive(this);
    }

    public override bool CanEscape()
    {
        if(!base.CanEscape()){
            return false;
        }

        OnClose();
        return true;
    }
}
