using System;

/// <summary>
/// Why a cutscene was started. Values are bits: Block holds the kinds that take over the map
/// (story events and task cutscenes), and Has tests whether two values share a bit.
/// </summary>
[Flags]
public enum CutsceneStartType
{
    None = 0,
    Event = 1 << 0,
    Task = 1 << 1,
    Feedback = 1 << 2,
    OtherNoBlock = 1 << 3,
    settingFlySeqenceEnded = 1 << 4,
    Block = Event | Task,
}

public static class CutsceneStartTypeExtension
{
    public static bool Has(this CutsceneStartType mask, CutsceneStartType value)
    {
        return (mask & value) != 0;
    }
}
