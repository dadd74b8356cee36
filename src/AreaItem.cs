using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One row of the area table (AreaConfig): a room of a map, the task that opens it and the asset
/// bundles (RoomAbInfo.roomAbs) it needs.
/// </summary>
public class AreaItem
{
    public string id;
    /// <summary>
    /// The name of the MapType the area belongs to.
    /// </summary>
    public string MapType;
    /// <summary>
    /// The task whose activation opens the area; empty when it is open from the start.
    /// </summary>
    public string activeTask;
    /// <summary>
    /// Whether the area is the entrance of its map (AreaConfig.mapEntrance).
    /// </summary>
    public bool isMapEntrance;

    public AreaItem(string id_, MTJSONObject row)
    {
        id = id_;
        MapType = row.GetString("MapType", string.Empty);
        activeTask = row.GetString("activeTask", string.Empty);
        isMapEntrance = row.GetBool("MapEntrance", false);
    }

    /// <summary>
    /// The shown name of an area, the text "Name.&lt;areaId&gt;".
    /// </summary>
    public static string GetAreaName(string areaId)
    {
        return LangConfig.Current.GetLangByKey("Name." + areaId);
    }

    public bool IsActive(UserModel user)
    {
        return string.IsNullOrEmpty(activeTask) || user.IsActive(activeTask);
    }

    /// <summary>
    /// The bundle holding the area's locked view.
    /// </summary>
    public string UnlockResourcePath()
    {
        return ("env_" + id + "Lock.ab").ToLower();
    }

    /// <summary>
    /// The area's bundles, in lower case as AssetBundleManager names them.
    /// </summary>
    internal string[] GetNeedAbs()
    {
        string[] names;
        if (!RoomAbInfo.roomAbs.TryGetValue(id, out names))
        {
            return new string[0];
        }
        string[] result = new string[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            result[i] = names[i].ToLower();
        }
        return result;
    }

    public bool HasUnlockMissingAsset()
    {
        string[] names = GetNeedAbs();
        return names.Length > 0 && QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, names);
    }

    public void DownLoadMissingAsset()
    {
        string[] names = GetNeedAbs();
        if (names.Length > 0)
        {
            QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, names);
        }
    }

    public void SetMissingAssetsHighestPriority()
    {
        string[] names = GetNeedAbs();
        if (names.Length > 0)
        {
            QuabeRex.Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(true, names);
        }
    }

    public override string ToString()
    {
        return string.Format("[AreaItem] id = {0}, MapType = {1}, activeTask = {2}", id, MapType, activeTask);
    }
}
