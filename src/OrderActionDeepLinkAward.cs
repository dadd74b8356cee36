using System.Collections.Generic;
using QuabeRex;

/// <summary>
/// Hands out the awards of an opened award deep link: a successful result is granted and shown in
/// the gift view, any other result shows the error box with its status as the message key.
/// </summary>
public class OrderActionDeepLinkAward : IOrderAction
{
    public const string AwardGiftBoxPath = "UIRewardAnimation/DeepLinkAward";

    public OrderActionDeepLinkAward()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.DeepLinkAward;
    }

    public bool Execute()
    {
        if (!Singleton<GameManager>.Instance.IsActiveMapScene() || PopupPanelManager.Current == null)
        {
            return false;
        }
        int status;
        List<SystemAwardItem> awards;
        // Asks the server on the first calls; true once a result has arrived.
        if (!DeepLink.Instance.TryGetAwards(out status, out awards))
        {
            return false;
        }
        if (status != 0)
        {
            PopupPanelManager.Current.ShowDeepLinkAwardErrorBox(status.ToString());
            return true;
        }
        if (awards == null || awards.Count == 0)
        {
            return false;
        }

        PropertyViewDelayInfo<int> goldDelayInfo = null;
        PropertyViewDelayInfo<EnergyStruct> energyDelayInfo = null;
        PropertyViewDelayInfo<int> starDelayInfo = null;
        for (int i = 0; i < awards.Count; i++)
        {
            SystemAwardItem item = awards[i];
            Singleton<GameManager>.Instance.User.GetAward(item, TrackGotSource.DeepLink);
            // The counters change when the gift view hands the awards over.
            if (item.type == SysteItemType.Diamond)
            {
                goldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, false);
            }
            else if (item.type == SysteItemType.Energy)
            {
                energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(item.num, 0), false);
            }
            else if (item.type == SysteItemType.UnlimitEnergy)
            {
                energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, item.num), false);
            }
            else if (item.type == SysteItemType.Star)
            {
                starDelayInfo = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, item.num, false);
            }
        }
        PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(awards, AwardGiftBoxPath, goldDelayInfo, energyDelayInfo, starDelayInfo, string.Empty, true, string.Empty, string.Empty));
        Singleton<GameManager>.Instance.SaveData();
        return true;
    }
}
