/// <summary>
/// Where an extra-moves request comes from.
/// </summary>
public enum RequireType
{
	LevelRequirePreview,		//	米老鼠盒子弹窗
	LevelTopBar,                //  Togglebtn点击后
    LevelFailed,                //  闯关失败
    LevelAddFive,               //  AddFive按钮点击后
	LevelStartPreview			//	开始界面进入
}
