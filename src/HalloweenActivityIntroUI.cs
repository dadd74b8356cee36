/// <summary>
/// How-to-play popup of the Halloween event.
/// </summary>
public class HalloweenActivityIntroUI : PopupPanel
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it points to the live panel or is null. A second
    /// instance overwrites it.
    /// </summary>
    public static HalloweenActivityIntroUI instance { get; private set; }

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

    public void ClosePanel()
    {
        // A panel that is already hiding is not asked to hide again.
        if (IsHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideHalloweenActivityIntroUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escape closes the panel and reports it as handled. When the base refuses, the panel
        // stays open.
        ClosePanel();
        return true;
    }
}
