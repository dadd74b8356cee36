/// <summary>
/// Steps of a Facebook login started from an entry, reported to the tracker.
/// </summary>
public enum FBLoginTrackAction
{
    ShowEntry,
    ClickEntry
}
