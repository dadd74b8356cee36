/// <summary>
/// 弹窗层的关闭类型
/// </summary>
public enum PopupPanelCloseType
{
    /// <summary>
    /// 正常关闭
    /// </summary>
    Close,

    /// <summary>
    /// OK按钮关闭
    /// </summary>
    OK,

    /// <summary>
    /// Goto按钮关闭
    /// </summary>
    Goto,

    /// <summary>
    /// 返回键关闭
    /// </summary>
    BackButton,

    /// <summary>
    /// 确认按钮关闭
    /// </summary>
    Confirm,
}
