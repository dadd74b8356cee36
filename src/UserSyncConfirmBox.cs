/// <summary>
/// Asks again before the server's copy of the progress replaces this device's.
/// </summary>
public class UserSyncConfirmBox : PopupPanel
{
    private UserSyncChooseBox _chooseBox;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _chooseBox = _popupPanelAnimInfo.data as UserSyncChooseBox;
    }

    public void OnSure()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideUserSyncConfirmBox(this);
        _chooseBox.ConfirmChooseServer();
    }

    /// <summary>
    /// Back to the choice.
    /// </summary>
    public void OnCancel()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideUserSyncConfirmBox(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnCancel();
        return true;
    }
}
