/*
 * Keeps a lazily created single instance holding an in-memory list of purchase records. The list
 * can be appended to, written out as a JSON list of each item's own JSON, reloaded from JSON, or
 * cleared.
 */
using QuabeRex.Utils;

using System.Collections.Generic;
using UnityEngine;


public class PurchaseDataManager
{
    private List<PurchaseHostoryItem> PurchaseHostory = null;
    public static PurchaseDataManager _instance = null;

    private PurchaseDataManager()
    {
        PurchaseHostory = new List<PurchaseHostoryItem>();
    }

    public static PurchaseDataManager Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PurchaseDataManager();
            }
            return _instance;
        }
    }

    public void RecordPurchase(PurchaseHostoryItem aPurchase)
    {
        PurchaseHostory.Add(aPurchase);
    }

    public List<PurchaseHostoryItem> GetPurchaseHostory()
    {
        // Returns the live list itself, so a caller that changes it changes the manager's history.
        return PurchaseHostory;
    }

    /// <summary>
    /// A null Data leaves the history untouched. Otherwise the list is cleared and refilled with
    /// one default-constructed PurchaseHostoryItem per entry in Data.list.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject Data)
    {
        if (Data != null)
        {
            this.PurchaseHostory.Clear();

            List<MTJSONObject> ItemList = Data.list;
            foreach (var VARIABLE in ItemList)
            {
                PurchaseHostory.Add(new PurchaseHostoryItem());
            }
        }
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject jsonObjPurchaseHostory = MTJSONObject.CreateList();
        foreach (var VARIABLE in PurchaseHostory)
        {
            jsonObjPurchaseHostory.Add(VARIABLE.SerializeToJson());
        }

        return jsonObjPurchaseHostory;
    }

    public void Reset()
    {
        this.PurchaseHostory.Clear();
    }
}
