/// <summary>
/// Ad network serving a position; None means no ad is shown there.
/// </summary>
public enum AdsPlatform
{
    None,
    AppLovin
}
