/// <summary>
/// Map animal sources: Default is 0 and BonusLevel is 1.
/// </summary>
public enum MapAnimalGenerateSource
{
    Default = 0,
    BonusLevel
}
