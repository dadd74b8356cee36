/*
 * A popup with no content of its own. Escape, when the base panel allows it, and OnClose both hide
 * it through the manager's no-video-ads call.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class AlertNoAds : PopupPanel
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

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideNoVideoAdsBox(this);
    }
}
