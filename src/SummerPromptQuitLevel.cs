using UnityEngine;

/// <summary>
/// Asks whether to leave a level of the beach party event, which costs one of the event's attempts.
/// Keep playing goes back to the level (after a failed level, to the add-moves box); leaving
/// quits the level. HalloweenPromptQuitLevel is the same panel for the Halloween event.
/// </summary>
public class SummerPromptQuitLevel : PopupPanel
{
    /// <summary>
    /// Set before the panel is shown: true when the level was lost, false when the player quits
    /// with moves left.
    /// </summary>
    public static bool quitLevelFail = false;

    public void KeepPlaying()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        // After a failed level the add-moves box is still open under this prompt.
        HidePanel();
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        if (quitLevelFail)
        {
            LevelController.Current.OnAddFiveLevelHide(null);
        }
        else
        {
            LevelController.Current.ComfirmQuitGame();
        }
        HidePanel();
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }

    /// <summary>
    /// Closes the panel through its own PopupPanelManager entry.
    /// </summary>
    protected virtual void HidePanel()
    {
        PopupPanelManager.Current.HideSummerPromptQuitLevel(this);
    }
}
