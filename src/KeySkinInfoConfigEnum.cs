/// <summary>
/// Field keys describing one skin: id, order, unlock terms, coin cost, icons, cutscene, area and
/// location.
/// </summary>
public enum KeySkinInfoConfigEnum
{
	id,
	index,//皮肤组中的顺序
	unlockByVisit,
	initFree,
	coin,
	icon,
	cutscene,//2D动画
	areaId,
	location,
	editorIcon,//补丁编辑器出现的icon路径
	furnitureType,
}
