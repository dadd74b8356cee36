/*
 * Quit-confirm popup for the toy car racing event. On show it writes the level's red-element count
 * for the car event into its text. The static quitSource, set before showing, decides the buttons.
 * OnClose runs the failed-level path or confirms the quit. KeepPlaying reopens the add-five box
 * after a failed game.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class ToyCarRacingLevelQuitConfirm : PopupPanel
{   
    public const string CLOSE_EVENT = "ToyCarRacingLevelQuitConfirm_CLOSE_EVENT";

    public enum QuitSource
    {
        QuitWithMove,
        GameFailedQuit
    }

    public static QuitSource quitSource = QuitSource.QuitWithMove;

    [SerializeField]
    private UITextLanguage _text;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        _text.arg = LevelController.Current.levelLog.redElementCountForCarEvent.ToString();
    }

    /// <summary>
    /// Does nothing while IsShowingOrHiding is true, so neither the hide nor the add-five box is
    /// triggered during the panel's animation.
    /// </summary>
    public void KeepPlaying()
    {
        if (IsShowingOrHiding())
        {
            return;
        }

        PopupPanelManager.Current.HideToyCarRacingLevelQuitConfirm(this);

        if (quitSource == QuitSource.GameFailedQuit)
        {
            PopupPanelManager.Current.ShowAdd5Box(false);
        }
    }

    /// <summary>
    /// Escape, when the base panel allows it, acts like the close button, including its quit
    /// action.
    /// </summary>
    public override bool CanEscape()
    {
        if(!base.CanEscape()){
            return false;
        }

        OnClose();
        return true;
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }

        switch (quitSource)
        {
            case QuitSource.GameFailedQuit:
                LevelController.Current.OnAddFiveLevelHide();
                break;

            case QuitSource.QuitWithMove:
                LevelController.Current.ComfirmQuitGame();
                break;

        }

        PopupPanelManager.Current.HideToyCarRacingLevelQuitConfirm(this);
    }
}
