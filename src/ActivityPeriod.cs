/// <summary>
/// Phases of an activity in the order they pass. Flags, so that ActivityManager can test a phase
/// against a range of phases.
/// </summary>
[System.Flags]
public enum ActivityPeriod
{
    Undefined = 0,
    PreOpened = 1 << 0,     // 预开启，尚未开始预热
    PreStarted = 1 << 1,    // 预热中
    Opened = 1 << 2,        // 已开启，尚未开始
    Started = 1 << 3,       // 进行中
    Completed = 1 << 4,     // 已完成
    TimeUp = 1 << 5,        // 时间到
    Closed = 1 << 6         // 已关闭
}
