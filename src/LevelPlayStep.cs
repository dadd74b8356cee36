/// <summary>
/// Level play phases: None at 0, followed by Start, Playing, JammingTime and Ended.
/// </summary>
public enum LevelPlayStep
{
    None,
    Start,
    Playing,
    JammingTime,
    Ended,
}
