/// <summary>
/// What led to a scene change; GameManager keeps it for the map enter/leave tracking.
/// </summary>
public enum TrackChangeMapActionType
{
    Invalid,
    Login,          // 从启动界面进入
    FreshScene,     // 刷新当前场景
    MapChange,      // 切换地图
    Level,          // 进入关卡
    LevelEditor     // 进入关卡编辑器
}
