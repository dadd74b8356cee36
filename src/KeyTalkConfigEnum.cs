/// <summary>
/// Keys for a talk entry: delay, image, object, actions and points.
/// </summary>
public enum KeyTalkConfigEnum
{
	delay,
	image,
	obj,
	actions,
	points,
}
