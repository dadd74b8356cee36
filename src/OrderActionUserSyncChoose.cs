/// <summary>
/// Order action for the UserData slot that returns whether UserSyncChooseBox can show, passing
/// ChooseFinishAction as the callback. Choosing server data while on the map scene reloads the map.
/// </summary>
public class OrderActionUserSyncChoose : IOrderAction
{
    public OrderActionUserSyncChoose()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.UserData;
    }

    public bool Execute()
    {
        return UserSyncChooseBox.CanShowUserSyncChooseBox(ChooseFinishAction);
    }

    public void ChooseFinishAction(bool chooseServer)
    {
        if (chooseServer && GameManager.Instance.isMapScene())
        {
            GameManager.Instance.GotoMapScene(TrackChangeMapActionType.FreshScene);
        }
    }
}
