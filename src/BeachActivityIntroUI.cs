/*
 * Popup explaining how to play the beach event. It tracks "0" when shown and "1" when closed, and
 * the IsHiding guard keeps a second close from hiding or tracking twice. Escape closes it whenever
 * the base class allows.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeachActivityIntroUI : PopupPanel
{
    public static BeachActivityIntroUI instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        Tracker.Instance.TrackBeachPertyHowToPlay("0");
    }

    public void ClosePanel()
    {
        if(IsHiding()) return;
        PopupPanelManager.Current.HideBeachActivityIntroUI(this);
        Tracker.Instance.TrackBeachPertyHowToPlay("1");
    }

    public override bool CanEscape()
    {
        if(!base.CanEscape()) return false;
        ClosePanel();
        return true;
    }
}
