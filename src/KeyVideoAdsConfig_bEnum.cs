/// <summary>
/// A single key, Value, for the _b video ads configuration table.
/// </summary>
public enum KeyVideoAdsConfig_bEnum
{
	Value,
}
