/// <summary>
/// Rules of the board game event.
/// </summary>
public class BoardGameActivityIntroUI : PopupPanel
{
    /// <summary>
    /// Asks the panel manager to hide this panel, ignoring repeat calls while the hide effect is
    /// already playing.
    /// </summary>
    public void ClosePanel()
    {
        if (IsHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideBoardGameActivityIntroUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
