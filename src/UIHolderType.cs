/// <summary>
/// Layers of the UI root, from bottom to top: the HUD, the popup boxes, flying effects, and
/// prompts such as the connecting screen and toasts.
/// </summary>
public enum UIHolderType
{
    HUD,
    Box,
    Effect,
    Info,
}
