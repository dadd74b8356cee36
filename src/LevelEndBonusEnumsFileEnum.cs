/// <summary>
/// Names two configuration tables: the level-end bonus and the bird weights.
/// </summary>
public enum LevelEndBonusEnumsFileEnum
{
	LevelEndBonus,
	BirdsWeights,
}
