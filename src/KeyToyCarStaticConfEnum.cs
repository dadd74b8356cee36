/// <summary>
/// Cutscene path keys for the toy car race (begin, lose and win), each in a House, Island and
/// Downtown variant.
/// </summary>
public enum KeyToyCarStaticConfEnum
{
	beginCutscenePath_House,
	beginCutscenePath_Island,
	beginCutscenePath_Downtown,
	loseCutscenePath_House,
	loseCutscenePath_Island,
	loseCutscenePath_Downtown,
	winCutscenePath_House,
	winCutscenePath_Island,
	winCutscenePath_Downtown,
}
