/// <summary>
/// Names three map character tables: move animations, characters and animation sounds.
/// </summary>
public enum MapCharactorConfEnumsFileEnum
{
	CharactorMoveAnimConfig,
	CharactorConfig,
	AnimSoundConfig,
}
