/// <summary>
/// A single key, Value, for the _a video ads configuration table.
/// </summary>
public enum KeyVideoAdsConfig_aEnum
{
	Value,
}
