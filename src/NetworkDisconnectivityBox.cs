/*
 * Popup shown when the network is lost; escaping closes it through the popup manager, the same
 * path OnClose takes.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkDisconnectivityBox : PopupPanel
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
        PopupPanelManager.Current.HideNetworkDisconnectivityBox(this);
    }
}
