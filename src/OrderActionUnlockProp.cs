using QuabeRex;
using UnityEngine;

/// <summary>
/// When reaching a new level unlocks a level prop or a start prop, shows the claim box for it, one
/// prop per call. The highest level already checked is kept per device; the first check only
/// records the current level, so props unlocked before it are not announced.
/// </summary>
public class OrderActionUnlockProp : IOrderAction
{
    private const string DATA_KEY_CHECKED_LEVEL = "OrderActionUnlockProp.CheckedLevel";

    public OrderActionUnlockProp()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.UnlockProp;
    }

    public bool Execute()
    {
        if (!Singleton<GameManager>.Instance.IsActiveMainMapScene() || PopupPanelManager.Current == null)
        {
            return false;
        }
        int currLevel = Singleton<GameManager>.Instance.User.CurrMaxLevel;
        int checkedLevel = PlayerPrefs.GetInt(DATA_KEY_CHECKED_LEVEL, -1);
        if (checkedLevel < 0)
        {
            SetCheckedLevel(currLevel);
            return false;
        }
        if (currLevel <= checkedLevel)
        {
            return false;
        }

        for (int i = (int)PropsType.None + 1; i < (int)PropsType.Count; i++)
        {
            PropsType type = (PropsType)i;
            if (PropConfig.Current.IsPropUnlock(type, currLevel) && !PropConfig.Current.IsPropUnlock(type, checkedLevel)
                && !HasShown(i, SysteItemType.Prop, checkedLevel))
            {
                ShowClaimBox(i, SysteItemType.Prop, checkedLevel);
                return true;
            }
        }
        for (int i = (int)StartPropType.None + 1; i < (int)StartPropType.Count; i++)
        {
            StartPropType type = (StartPropType)i;
            if (PropConfig.Current.IsPropUnlock(type, currLevel) && !PropConfig.Current.IsPropUnlock(type, checkedLevel)
                && !HasShown(i, SysteItemType.StartProp, checkedLevel))
            {
                ShowClaimBox(i, SysteItemType.StartProp, checkedLevel);
                return true;
            }
        }
        SetCheckedLevel(currLevel);
        return false;
    }

    /// <summary>
    /// A shown prop is remembered with the checked level it was shown from, so it is not shown
    /// again before the checked level moves on.
    /// </summary>
    private static bool HasShown(int id, SysteItemType type, int checkedLevel)
    {
        return PlayerPrefs.GetInt(GetShownKey(id, type), -1) == checkedLevel;
    }

    private void ShowClaimBox(int id, SysteItemType type, int checkedLevel)
    {
        PlayerPrefs.SetInt(GetShownKey(id, type), checkedLevel);
        PlayerPrefs.Save();
        PopupPanelManager.Current.ShowPropClaimBox(new PropClaimInfo(id, (int)type), PopupPanelWayType.Normal);
    }

    private static string GetShownKey(int id, SysteItemType type)
    {
        return string.Format("OrderActionUnlockProp.{0}.{1}", type, id);
    }

    private static void SetCheckedLevel(int level)
    {
        PlayerPrefs.SetInt(DATA_KEY_CHECKED_LEVEL, level);
        PlayerPrefs.Save();
    }
}
