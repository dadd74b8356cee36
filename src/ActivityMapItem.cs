/// <summary>
/// A row of the ActivityMapItem table: the activity type's name, and the path format and name of
/// the object the activity places on the map.
/// </summary>
public class ActivityMapItem
{
    public string activityEnums;
    public string mapItemPath;
    public string mapItemName;

    public ActivityMapItem(string activityEnums, string mapItemPath, string mapItemName)
    {
        this.activityEnums = activityEnums;
        this.mapItemPath = mapItemPath;
        this.mapItemName = mapItemName;
    }
}
