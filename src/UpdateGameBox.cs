using QuabeRex;

/// <summary>
/// Tells the player that a newer version of the game is needed (here: to visit a friend whose data
/// is newer) and offers the store.
/// </summary>
public class UpdateGameBox : PopupPanel
{
    public void OnUpdate()
    {
        PopupPanelManager.Current.HideUpdateGameBox(this);
        Singleton<GameManager>.Instance.GotoStore();
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideUpdateGameBox(this);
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
