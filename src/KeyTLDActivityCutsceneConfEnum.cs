/// <summary>
/// Cutscene keys for each TLD house: the house id plus complete and incomplete cutscenes.
/// </summary>
public enum KeyTLDActivityCutsceneConfEnum
{
	HouseId,
	Complete,
	Incomplete,
}
