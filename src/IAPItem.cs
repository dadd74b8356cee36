/*
 * Serializable record of one in-app purchase item built by IAPConfig.Init: key, store ID, price,
 * display data and awards.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;


[System.Serializable]
public class IAPItem
{
    public string iapKey;
    public string iapID;
    public List<SystemAwardItem> _awardItems = new List<SystemAwardItem>();
    public int type;
    public float defaultPrice;
    public string icon;
    public string desKey;
    public bool isFree;
    /// <summary>
    /// For SaveMoneyActivityController.IAP_KEY, the awards come from that controller instead of the
    /// list InitAwardItems fills.
    /// </summary>
    public List<SystemAwardItem> awardItems
    {
        get
        {
            if (iapKey == SaveMoneyActivityController.IAP_KEY)
            {
                return SaveMoneyActivityController.AwardItems;
            }
            return _awardItems;
        }
    }

    public void InitAwardItems(List<MTJSONObject> jAwards)
    {
        for (int k = 0; k < jAwards.Count; k++)
        {
            _awardItems.Add(new SystemAwardItem(jAwards[k]));
        }
    }
}
