using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The SR purchase table (SRIAP): store products beyond those of IAPConfig.
/// </summary>
public class SrDataConfig
{
    private static SrDataConfig _instance;
    public static SrDataConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SrDataConfig();
            }
            return _instance;
        }
    }

    private List<SRIAP> _iapList = new List<SRIAP>();

    private SrDataConfig()
    {
    }

    /// <summary>
    /// Rows without a Google Play product id are skipped.
    /// </summary>
    public void Init()
    {
        _iapList = new List<SRIAP>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(SrDataConfigEnumsFileEnum.SRIAP.ToString());
        if (rows == null)
        {
            MTDebug.LogError("SrDataConfig::Init: Config is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            SRIAP iap = new SRIAP(row.Key, row.Value);
            if (!string.IsNullOrEmpty(iap.iapID))
            {
                _iapList.Add(iap);
            }
        }
    }

    public List<SRIAP> GetIapList()
    {
        return _iapList;
    }

    /// <summary>
    /// Null when no row has this product id.
    /// </summary>
    public SRIAP GetIap(string iapID)
    {
        for (int i = 0; i < _iapList.Count; i++)
        {
            if (_iapList[i].iapID == iapID)
            {
                return _iapList[i];
            }
        }
        return null;
    }
}
