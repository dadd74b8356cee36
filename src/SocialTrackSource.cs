/// <summary>
/// 追踪统计来源
/// </summary>
public enum SocialTrackSource
{
	/// <summary>
	/// AutoLogin is pinned to 0.
	/// </summary>
	AutoLogin = 0,			// 主动登陆
	LauncherLogin,			// 启动界面登陆
	SocialPanel,			// 社交面板
	SendGiftPanel,			// 专门发送礼物的框
	AskGiftPanel,			// 专门请求礼物的框
	RoomCompletePanel,		// 房间完成的弹窗
	SettingPanel			// 设置那里的connect
}
