/*
 * Escape closes the popup unless a tutorial is running. The level button closes it with an OK
 * result and opens the start box for the level after the user's highest reached level.
 */
using QuabeRex;
using UnityEngine;

public class AddStarBox : PopupPanel
{
    public override bool CanEscape()
    {
        if (!TutorManager.isTutorAct())
        {
            OnClose();
            return true;
        }
        return false;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }

    public void OnLevelButtonClick()
    {
        PopupPanelManager.Current.HideAddStarBox(this, PopupPanelCloseType.OK);
        // Stays 0 without a game manager or user. With CurrMaxLevel 12 the start box opens level
        // 13.
        int showlv = 0;
        if (GameManager.Instance != null && GameManager.Instance.User != null)
        {
            showlv = GameManager.Instance.User.CurrMaxLevel + 1;
        }
        PopupPanelManager.Current.ShowStartBox(showlv, PopupPanelWayType.Normal, ShowStartBoxReason.fromTask);
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideAddStarBox(this, PopupPanelCloseType.Close);
    }
}
