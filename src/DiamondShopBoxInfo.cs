/*
 * Bundles what the diamond shop popup needs: where the purchase came from, an optional payload and
 * return type, and the current diamond pay items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DiamondShopBoxInfo
{
    public PaySourceVia paySourceVia;
    public object data;
    public Type backType;

    public List<DiamondPayItem> shopItemList;
    public DiamondShopBoxInfo(PaySourceVia paySourceVia_, object data_, Type backType_)
    {
        this.paySourceVia = paySourceVia_;
        this.data = data_;
        this.backType = backType_;
        this.shopItemList = DiamondPayConfig.Current.diamondPayItems;
    }
}
