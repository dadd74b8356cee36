/// <summary>
/// Progress of a map task: not reached yet, shown in the task row, being built (after the stars
/// were paid, for tasks with a build time) and done. The number is saved.
/// </summary>
public enum TaskStatus
{
    Lock = 0,
    Active = 1,
    Build = 2,
    Finish = 3,
}
