/// <summary>
/// A single field key, active, for an object-name configuration entry.
/// </summary>
public enum KeyObjectNameConfigEnum
{
	active,
}
