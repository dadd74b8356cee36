/// <summary>
/// A single key, Value, for the video ads configuration table.
/// </summary>
public enum KeyVideoAdsConfigEnum
{
	Value,
}
