/// <summary>
/// Values start at 1, so 0 is not a valid operation.
/// </summary>
public enum OperationType
{
	Exchange = 1,	//交换元素
	UseProp = 2,	//使用道具
	Shuffle = 3,	//洗牌
}
