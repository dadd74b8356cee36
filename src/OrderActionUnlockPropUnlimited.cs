using QuabeRex;
using UnityEngine;

/// <summary>
/// The first time the player owns a timed unlimited start prop, shows the box that explains the
/// unlimited prop switch; shown once per device.
/// </summary>
public class OrderActionUnlockPropUnlimited : IOrderAction
{
    private const string DATA_KEY_SHOWN = "OrderActionUnlockPropUnlimited.Shown";

    public OrderActionUnlockPropUnlimited()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.UnlockPropUnlimited;
    }

    public bool Execute()
    {
        if (PlayerPrefs.GetInt(DATA_KEY_SHOWN, 0) != 0)
        {
            return false;
        }
        if (!Singleton<GameManager>.Instance.IsActiveMainMapScene() || PopupPanelManager.Current == null)
        {
            return false;
        }
        UserModel user = Singleton<GameManager>.Instance.User;
        for (int i = (int)StartPropType.None + 1; i < (int)StartPropType.Count; i++)
        {
            if (user.GetStartPropUnlimitedModel((StartPropType)i).remainTime > 0)
            {
                PlayerPrefs.SetInt(DATA_KEY_SHOWN, 1);
                PlayerPrefs.Save();
                PopupPanelManager.Current.ShowUnlimitedPropBox();
                return true;
            }
        }
        return false;
    }
}
