/// <summary>
/// Keys for the scene-switch tutorial: unlock level, image and title.
/// </summary>
public enum KeytutoinswitchscenconfEnum
{
	actLv,//开启等级
	img,
	title,
}
