/// <summary>
/// Steps of a Facebook share.
/// </summary>
public enum ShareAction
{
	ShowEntry,          // 点击SendALife Gift按钮
	ShareSucc           // 点击分享到Facebook界面的Share按钮
}
