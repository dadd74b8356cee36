/*
 * Keeps one lazily created instance that holds the IAP items and finds them by key or store ID.
 * Init fills items from the IAP game config, and the lookups walk that list. GetIAPItemByID also
 * asks SrDataConfig when no loaded item has the ID.
 */
using System.Collections.Generic;
using System.Linq;
using QuabeRex.Utils;
using QuabeRex;
using QuabeRex.Purchase;

public class IAPConfig {
    private IAPConfig(){}
    static IAPConfig _instance;
    
    public List<IAPItem> items;
    public static IAPConfig Current{
        get {
            if (_instance == null)
            {
                _instance = new IAPConfig();
            }
            return _instance;
        }
    }
    
    /// <summary>
    /// Linear search that returns the first item whose key compares equal, or null if none does.
    /// </summary>
    public IAPItem GetIAPItemByKey(string key)
    {
        foreach (IAPItem item in items)
        {
            if (item.iapKey.CompareTo(key) == 0)
            {
                return item;
            }
        }

        return null;
    }

    public IAPItem GetIAPItemByID(string id)
    {
        foreach (IAPItem item in items)
        {
            if (item.iapID.CompareTo(id) == 0)
            {
                return item;
            }
        }
        
        // Fallback source for IDs that are not in the loaded list.
        IAPItem iap = SrDataConfig.Instance.GetIap(id);
        if(iap != null)
        {
            return iap;
        }
        
        return null;
    }

    public string GetIAPIDByItem(IAPItem item)
    {
        if (item == null)
        {
            return null;
        }
        
        return item.iapID;
    }

    /// <summary>
    /// Expects the config root to hold exactly one object; if it holds more it logs an error but
    /// still reads only the first. Each entry of that object becomes an IAPItem keyed by the entry
    /// name.
    /// </summary>
    public void Init()
    {
        string IAPCONFIG = IAPEnumsFileEnum.IAP.ToString();
        Dictionary<string, MTJSONObject> configMap = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(IAPCONFIG).dict;
        if (configMap != null)
        {
            if (configMap.Count != 1)
            {
                MTDebug.LogError("IAPConfig::Init: Config should has only one object.");
            }

            Dictionary<string, MTJSONObject>.Enumerator etor = configMap.GetEnumerator();
            etor.MoveNext();

            Dictionary<string, MTJSONObject> objData = etor.Current.Value.dict;
            if (objData.Count > 0)
            {
                string iapid = string.Empty;
                // Each run replaces the list, so calling Init again does not add duplicates.
                items = new List<IAPItem>(objData.Count);
                etor = objData.GetEnumerator();
                while (etor.MoveNext())
                {
                    Dictionary<string, MTJSONObject> tmpIap = etor.Current.Value.dict;
                    iapid = tmpIap["GooglePlayIapId"].s;
                    // Entries without a GooglePlayIapId are skipped, so the list can hold fewer
                    // items than the config has entries.
                    if (string.IsNullOrEmpty(iapid))
                    {
                        continue;
                    }

                    IAPItem item = new IAPItem();
                    item.iapKey = etor.Current.Key;
                    item.iapID = iapid;
                    item.defaultPrice = tmpIap["value"].i;
                    item.icon = tmpIap["icon"].s;
                    item.desKey = tmpIap["desKey"].s;
                    item.type = (int)tmpIap["type"].i;
                    
                    // Read from the entry with default 0; only the value 1 marks the item free.
                    item.isFree = (etor.Current.Value.GetInt("Isfree", 0) == 1);
                    item.InitAwardItems(tmpIap["awards"].list);
                    items.Add(item);
                }
            }
            else
            {
                MTDebug.LogError("IAPConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("IAPConfig::Init: Config is null");
        }
    }
}
