/// <summary>
/// Field keys for a purchase entry: Google Play and Apple store ids, IapKey, type, value, icon,
/// contents and interval time.
/// </summary>
public enum KeySRIAPEnum
{
	GooglePlayIapId,
	AppleStoreIapId,
	IapKey,
	type,
	value,
	icon,
	Contents,
	IntervalTime,
}
