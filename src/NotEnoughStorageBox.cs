/*
 * Popup whose only action is closing itself through the popup manager; escape does the same when
 * the base class allows it.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughStorageBox : PopupPanel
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
        PopupPanelManager.Current.HideNotEnoughStorageBox(this);
    }
}
