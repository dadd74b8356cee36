/// <summary>
/// Eleven field keys for a map object's configuration, covering visibility, skin, click feedback
/// and area settings.
/// </summary>
public enum KeyObjectConfigEnum
{
	active,
	show,
	hide,
	special,
	areaId,
	skinId,
	clickAnim,
	clickPoint,
	clickSound,
	skinAnim,//皮肤动画组
	noumenonObj,//真实物体
}
