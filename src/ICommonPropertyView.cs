/// <summary>
/// A counter of the info bar whatever its value type.
/// </summary>
public interface ICommonPropertyView
{
    /// <summary>
    /// True while amounts are still on their way to the counter.
    /// </summary>
    bool HasDelayInfo { get; }
}
