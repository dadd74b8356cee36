/// <summary>
/// A single key, OldSkinKey, for a plant's skin configuration entry.
/// </summary>
public enum KeyPlantSkinConfigEnum
{
	OldSkinKey,
}
