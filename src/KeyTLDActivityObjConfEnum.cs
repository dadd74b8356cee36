/// <summary>
/// Keys for a TLD object: furniture ids, house, cost, prerequisite objects, priority, smoke flag
/// and editor icon.
/// </summary>
public enum KeyTLDActivityObjConfEnum
{
	ObjectId,
	FurnitureIds,
	HouseId,
	Cost,
	PreObjIds,
	Priority,
	NeedPlaySmokeAnim,
	EditorIcon,
}
