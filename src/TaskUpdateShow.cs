/// <summary>
/// Tells the player that an update of the game has brought new tasks after the last one finished.
/// </summary>
public class TaskUpdateShow : PopupPanel
{
    public void OnClose()
    {
        PopupPanelManager.Current.HideTaskUpdateUI(this, PopupPanelCloseType.Close);
    }

    public void OnOk()
    {
        PopupPanelManager.Current.HideTaskUpdateUI(this, PopupPanelCloseType.OK);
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
