/// <summary>
/// Two keys for a skin entry: its objects and its SkinInfoId link.
/// </summary>
public enum KeySkinConfigEnum
{
	objs,
	SkinInfoId,
}
