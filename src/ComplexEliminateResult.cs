/// <summary>
/// What clearing a set of cells would do for the level's goals.
/// </summary>
public enum ComplexEliminateResult
{
    None = 0,
    TargetProgress,
    LevelComplete,
}
