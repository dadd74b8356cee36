/// <summary>
/// Feedback keys for the TLD activity: room progress and its feedback content.
/// </summary>
public enum KeyTLDActivityFeedBackEnum
{
	roomProgress,
	FeedBackContent,
}
