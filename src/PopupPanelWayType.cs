/// <summary>
/// 弹窗的显示方法
/// </summary>
public enum PopupPanelWayType
{
    /// <summary>
    /// Normal is 0, so a field of this type that is never set uses the normal way.
    /// </summary>
    Normal = 0,
    Recover,
    SLIDE_UP,
    SLIDE_DOWN,
    SLIDE_LEFT,
    SLIDE_RIGHT,
    SCALE_EFFECT,
}
