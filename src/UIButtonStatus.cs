/// <summary>
/// State shown by a UIButtonStatusHandle: usable, greyed out, or waiting on a request.
/// </summary>
public enum UIButtonStatus
{
    enable,
    disenable,
    loading,
}
