using QuabeRex;

/// <summary>
/// Shows the rating box once each time the user's rate status asks for it.
/// </summary>
public class OrderActionEvaluationBox : IOrderAction
{
    public OrderActionEvaluationBox()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.EvaluationBox;
    }

    public bool Execute()
    {
        if (!Singleton<GameManager>.Instance.IsActiveMainMapScene() || PopupPanelManager.Current == null)
        {
            return false;
        }
        PlayerRateStatus rateStatus = Singleton<GameManager>.Instance.User.RateStatus;
        if (rateStatus == null || !rateStatus.NeedPopUpBox)
        {
            return false;
        }
        rateStatus.NeedPopUpBox = false;
        PopupPanelManager.Current.ShowEvaluationBox();
        return true;
    }
}
