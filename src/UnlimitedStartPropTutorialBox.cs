/// <summary>
/// Explains, the first time the player owns timed unlimited start props, the switch on the start
/// box that turns their use on and off.
/// </summary>
public class UnlimitedStartPropTutorialBox : PopupPanel
{
    public void OnClose()
    {
        PopupPanelManager.Current.HideUnlimitedPropBox(this);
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
}
