/// <summary>
/// State of an activity's client side within its period.
/// </summary>
public enum ActivityStatus
{
    Undefined,      // 尚未初始化
    DownloadingRes, // 资源下载中
    Cutscene,       // 播放剧情中
    ReadyToStart,   // 开场剧情尚未完成
    Normal,         // 正常
    Closed          // 已关闭
}
