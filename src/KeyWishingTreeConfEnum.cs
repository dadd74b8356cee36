/// <summary>
/// Wishing tree keys: the maximum taps, the tree version and the taps needed per ribbon.
/// </summary>
public enum KeyWishingTreeConfEnum
{
	MaxTaps,
	TreeVersion,
	TapsPerRibbon,
}
