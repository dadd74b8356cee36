/// <summary>
/// Level outcomes; None is 0, followed by Win, Failed and Quit.
/// </summary>
public enum LevelResult
{
    None,
    Win,
    Failed,
    Quit,
}
