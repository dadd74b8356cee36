/*
 * A skin preview popup that hides its back button until the show effect ends. It broadcasts its
 * active state through ActiveUpdateEvent: true once shown, false when closed.
 */
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SkinPreviewUI : PopupPanel
{
    public static string ActiveUpdateEvent = "MapUIPreviewActiveUpdate";

    public UIElementEffect backButton;

    /// <summary>
    /// When the base allows escape, escape acts like the back button and reports the escape as
    /// handled.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        OnBackClick();
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        backButton.gameObject.SetActive(false);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        backButton.gameObject.SetActive(true);
        backButton.ShowAnim();
        EventManager.ExecuteEvent(ActiveUpdateEvent, true);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        backButton.HideAnim();
    }

    public void OnBackClick()
    {
        EventManager.ExecuteEvent(ActiveUpdateEvent, false);
        SoundManager.Instance.ButtonOff();
        PopupPanelManager.Current.HideSkinPreviewBox(this);
    }
}
