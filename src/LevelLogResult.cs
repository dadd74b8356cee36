/// <summary>
/// Level log outcomes numbered 0 to 4, from Failed through QuitLevelWithoutSwap.
/// </summary>
public enum LevelLogResult
{
    Failed,//闯关失败重试
    Succ,
    QuitLevel,
    QuitApp,
    QuitLevelWithoutSwap
}
