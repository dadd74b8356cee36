/// <summary>
/// Names the columns of the skin group table.
/// </summary>
public enum KeySkinGroupConfigEnum
{
	skinIds,
	index,//皮肤组按钮打开时的顺序
	mutex,//互斥位置编号
}
