/// <summary>
/// Names the columns of the fun fact table.
/// </summary>
public enum KeyFunFactsEnum
{
	FunFactID,
	CharacterID,
	Text,
	TaskID,
}
