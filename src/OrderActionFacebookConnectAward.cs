/*
 * Order action for the FacebookConnectAward slot. When all helpers exist, the player is logged in
 * and the first-connect gift is claimable, it shows the award box and returns true.
 */
using UnityEngine;

public class OrderActionFacebookConnectAward : IOrderAction
{
    public OrderActionFacebookConnectAward()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.FacebookConnectAward;
    }

    public bool Execute()
    {
        if (FacebookHelper.Instance != null &&
            GameManager.Instance.User != null &&
            PopupPanelManager.Current != null &&
            FacebookHelper.Instance.IsLoggedIn &&
            GameManager.Instance.User.CouldReward1stConnGift())
        {
            PopupPanelManager.Current.ShowFB1stLoginAwardBox();
            return true;
        }
        return false;
    }
}
