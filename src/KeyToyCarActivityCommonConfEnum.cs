/// <summary>
/// A single common key, v0, for the toy car activity configuration.
/// </summary>
public enum KeyToyCarActivityCommonConfEnum
{
	v0,
}
