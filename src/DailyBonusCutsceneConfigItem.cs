/// <summary>
/// One row of the daily bonus cutscene table: the cutscene that plays on a map after the claim.
/// </summary>
[System.Serializable]
public class DailyBonusCutsceneConfigItem
{
    public MapType mapType;
    public string cutsceneName;
}
