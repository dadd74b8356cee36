using System.Collections.Generic;
using QuabeRex;

/// <summary>
/// Opens the skin panel for a built map object that has a newly unlocked style, so the player can
/// put it on. Each new style is offered once per run.
/// </summary>
public class OrderActionEditSkin : IOrderAction
{
    private static HashSet<string> _offeredSkins = new HashSet<string>();

    public OrderActionEditSkin()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.EditSkin;
    }

    public bool Execute()
    {
        if (!Singleton<GameManager>.Instance.IsActiveMainMapScene() || MapManager.Current == null || !MapManager.Current.IsSelfMap())
        {
            return false;
        }
        SkinCustomizePanel panel = ContentUIBase<SkinCustomizePanel>.Current;
        if (panel == null || panel.IsShow)
        {
            return false;
        }
        UserModel user = Singleton<GameManager>.Instance.User;
        Dictionary<string, SkinStatus> skinStatuss = user.GetAllSkinStatuss();
        foreach (KeyValuePair<string, SkinStatus> pair in skinStatuss)
        {
            SkinItem skinItem = SkinConfig.Current.GetSkinItem(pair.Key);
            if (skinItem == null || skinItem.objs == null || skinItem.objs.Count == 0)
            {
                continue;
            }
            // Only objects that are on this map and already show a style can change it.
            MapEnviromentObject obj = MapManager.Current.GetMapEnviromentObject(skinItem.objs[0]);
            if (obj == null || obj.CurrentSkinIndex < 0)
            {
                continue;
            }
            List<SkinInfoItem> unlockSkins = user.GetUnlockSkins(pair.Key);
            for (int i = 0; i < unlockSkins.Count; i++)
            {
                int index = unlockSkins[i].index;
                if (!pair.Value.IsNewUnlockSkin(index))
                {
                    continue;
                }
                string offeredKey = pair.Key + "." + index;
                if (_offeredSkins.Contains(offeredKey))
                {
                    continue;
                }
                _offeredSkins.Add(offeredKey);
                if (HopEnvController.Current != null && HopEnvController.Current.mapCamera != null)
                {
                    HopEnvController.Current.mapCamera.ViewPosition(obj.transform.position, 0f);
                }
                panel.Show(pair.Key, true, SkinCustomizePanelEntry.OrderAction, index);
                return true;
            }
        }
        return false;
    }
}
