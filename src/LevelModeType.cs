/// <summary>
/// Goal modes of a level; several comments give two names to one mode.
/// </summary>
public enum LevelModeType
{
    CollectItems,//收集旋律
    ExitMusicNote,//清除所有障碍物 = 收集旋律
    SprawlJam,//水果任务模式
    ReachLollipop, //达成某项指标 = 跳舞
    FindTreasure,//宝物箱任务
    FindMice,//老鼠任务
    FindAntique,//古董任务
    FindEnvelope,//宝箱任务
    DoorAndKey,//开门任务
    CollectCuckooClock,//布谷鸟时钟任务
    RedCarpet,//红地毯模式
    ToyTrain,//玩具火车模式 首个求生模式
}
