/// <summary>
/// Common TLD activity keys: the inspiration drop probability and the starting count of inspiration
/// elements.
/// </summary>
public enum KeyTLDActivityCommonConfEnum
{
	inspirationDropProbability,//一个灵感道具掉落几率
	initialInspirationElemCount,
}
