/*
 * Holds one house's settings from the activity's JSON config, read field by field in the
 * constructor.
 */
using System;
using QuabeRex.Utils;

[Serializable]
public class TimeLimitedDecorActivityHouseConfItem
{
    public string houseId;
    public MapType mapType;
    public string mailKeyImageName;
    public string houseNameKey;
    public string houseDescKey;
    public string houseMoodImageName;
    public string houseUnlockEmailTitleKey;
    public string houseUnlockEmailContentKey;

    public TimeLimitedDecorActivityHouseConfItem(MTJSONObject jsonData)
    {
        houseId = jsonData["HouseId"].s;
        mailKeyImageName = jsonData["MailKeyImageName"].s;
        houseNameKey = jsonData["HouseNameKey"].s;
        houseDescKey = jsonData["HouseDescKey"].s;
        houseMoodImageName = jsonData["HouseMoodImageName"].s;
        houseUnlockEmailContentKey = jsonData["HouseUnlockEmailContentKey"].s;
        houseUnlockEmailTitleKey = jsonData["HouseUnlockEmailTitleKey"].s;
        // The map type is parsed from houseId ignoring case, so houseId must name a MapType
        // member; otherwise Enum.Parse throws ArgumentException.
        mapType = (MapType) Enum.Parse(typeof(MapType), houseId, true);
    }
}
