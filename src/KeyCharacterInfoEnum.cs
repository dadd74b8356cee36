/// <summary>
/// Names the columns of the character table.
/// </summary>
public enum KeyCharacterInfoEnum
{
	CharacterId,
	Name,
	FullName,
	Relationship,
	Biography,
	TaskID,
}
