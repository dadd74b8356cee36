using QuabeRex.Utils;

/// <summary>
/// One row of the SR purchase table (SRIAP): a store product with its contents; the columns are
/// KeySRIAPEnum.
/// </summary>
public class SRIAP : IAPItem
{
    public SRIAP(string key, MTJSONObject row)
    {
        iapKey = row.GetString(KeySRIAPEnum.IapKey.ToString(), key);
        iapID = row.GetString(KeySRIAPEnum.GooglePlayIapId.ToString(), string.Empty);
        type = row.GetInt(KeySRIAPEnum.type.ToString(), 0);
        defaultPrice = row.GetFloat(KeySRIAPEnum.value.ToString(), 0f);
        icon = row.GetString(KeySRIAPEnum.icon.ToString(), string.Empty);
        MTJSONObject contents = row.Get(KeySRIAPEnum.Contents.ToString());
        if (contents != null && contents.isList)
        {
            InitAwardItems(contents.list);
        }
    }
}
