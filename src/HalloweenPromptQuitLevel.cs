/// <summary>
/// Asks whether to leave a level of the Halloween event, which costs one of the event's attempts:
/// the same panel as SummerPromptQuitLevel (and its quitLevelFail flag), with the Halloween prefab.
/// </summary>
public class HalloweenPromptQuitLevel : SummerPromptQuitLevel
{
    protected override void HidePanel()
    {
        PopupPanelManager.Current.HideHalloweenPromptQuitLevel(this);
    }
}
