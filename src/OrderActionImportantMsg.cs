/// <summary>
/// Pops the most urgent unseen announcement as a letter, at most one each time the map is loaded.
/// </summary>
public class OrderActionImportantMsg : IOrderAction
{
    public OrderActionImportantMsg()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.ImportantMsg;
    }

    public bool Execute()
    {
        if (!GameManager.Instance.IsActiveMapScene() || PopupPanelManager.Current == null)
        {
            return false;
        }
        MailManager mailManager = MailManager.current;
        if (!mailManager.canShowMsg)
        {
            return false;
        }
        ImportantMessageData md = mailManager.CheckImportantMsg();
        if (md == null)
        {
            return false;
        }
        // Cleared until the next map load sets it again.
        mailManager.canShowMsg = false;
        mailManager.ShowMailLetterPaper(md, true);
        return true;
    }
}
