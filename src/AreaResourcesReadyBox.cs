/*
 * A popup that escape closes when the base panel allows it. Confirming closes it first and then
 * asks the game manager to go to the map scene.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class AreaResourcesReadyBox : PopupPanel
{
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        OnClose();
        return true;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideAreaResourcesReadyBox(this);
    }

    public void OnOk()
    {
        OnClose();
        Singleton<GameManager>.Instance.GotoMapScene(TrackChangeMapActionType.FreshScene);
    }
}
