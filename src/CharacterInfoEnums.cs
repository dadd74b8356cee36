/// <summary>
/// Names the tables of the character file: the characters first, then their fun facts.
/// </summary>
public static class CharacterInfoEnums
{
	public static readonly string[] fileNames = new string[] { "CharacterInfo", "FunFacts" };
}
