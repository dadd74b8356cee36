using System.Collections.Generic;

/// <summary>
/// Consistency checks of the configs, run from the cheat panel; problems go to the error log.
/// </summary>
public static class CheckGameConfig
{
    /// <summary>
    /// Every skin's location must be an area of the area config.
    /// </summary>
    public static void CheckAreaId()
    {
        AreaConfig areaConfig = AreaConfig.Current;
        int errorCount = 0;
        foreach (KeyValuePair<string, SkinItem> skin in SkinConfig.Current.skinItems)
        {
            Dictionary<int, SkinInfoItem> infos = SkinConfig.Current.GetSkinInfoItemsBySkinID(skin.Key);
            if (infos == null)
            {
                continue;
            }
            foreach (KeyValuePair<int, SkinInfoItem> info in infos)
            {
                string location = info.Value.location;
                if (!string.IsNullOrEmpty(location) && areaConfig.GetItem(location) == null)
                {
                    errorCount++;
                    MTDebug.LogError("[CheckGameConfig]CheckAreaId: skin " + info.Value.GetKey() + " has unknown area " + location);
                }
            }
        }
        UnityEngine.Debug.Log("[CheckGameConfig]CheckAreaId: " + errorCount + " error(s)");
    }
}
