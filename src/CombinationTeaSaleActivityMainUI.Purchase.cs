/*
 * Starts a purchase of the tea combination sale item unless _purchasing is set. It tracks the
 * click and passes this panel as the purchase listener.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Purchase;
using UnityEngine.UI;

public partial class CombinationTeaSaleActivityMainUI : PopupPanel, MTPurchaseManagerPurchaseListener
{
    public void Purchase()
    {
        if (!_purchasing)
        {
            Tracker.Instance.Track("giftBox", "GiftBuy", _source, _iapItem.iapKey, _iapItem.iapID);
            MTPurchaseManager.Instance.PurchaseItem(_iapItem.iapID, PaySourceVia.CombinationTeaSaleBox.ToString(), this);
        }
    }
}
