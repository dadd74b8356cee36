/// <summary>
/// After the client was updated to a new version, opens the mailbox once so the player sees the
/// update letter; the version is then recorded as seen.
/// </summary>
public class OrderActionVersonUpdateMailBox : IOrderAction
{
    public OrderActionVersonUpdateMailBox()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.VersonUpdateMailBox;
    }

    public bool Execute()
    {
        if (!GameManager.Instance.IsActiveMainMapScene() || PopupPanelManager.Current == null)
        {
            return false;
        }
        MailManager mailManager = MailManager.current;
        if (!mailManager.CheckVersionUpdate())
        {
            return false;
        }
        mailManager.GameVersion = CommonConfig.GameVersion;
        mailManager.ShowMailBoxUI();
        return true;
    }
}
