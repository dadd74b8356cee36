/// <summary>
/// Tells the player that the place asked for still has art downloading and can be entered once the
/// download is done.
/// </summary>
public class ResourcesDownloadBox : PopupPanel
{
    public void OnClose()
    {
        PopupPanelManager.Current.HideResourcesDownloadBox(this);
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
