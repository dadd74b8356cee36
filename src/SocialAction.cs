/// <summary>
/// 社交行为
/// </summary>
public enum SocialAction
{
	/// <summary>
	/// Send is pinned to 0.
	/// </summary>
	Send = 0,			// 点击发送或请求按钮
	SendSucc,			// 发送或请求成功
	AcceptReward		// 领取礼物
}
