/*
 * Order action for the Purchase slot that works through stored purchase results in order. Failed
 * results, and successes whose iapKey has no IAPItem, are removed and the next is fetched. The
 * first success with a known item shows the purchase prompt and returns true without removing it.
 * Returns false when the helper or config is missing or no results remain.
 */
using QuabeRex;
using QuabeRex.Purchase;
using UnityEngine;

public class OrderActionPurchaseNotice : IOrderAction
{
    public OrderActionPurchaseNotice()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.Purchase;
    }

    public bool Execute()
    {
        PurchaseBillingHelper purchaseHelper = PurchaseBillingHelper.Instance;
        IAPConfig iapConf = IAPConfig.Current;
        if (purchaseHelper != null && iapConf != null)
        {
            PurchaseResult result = purchaseHelper.GetFristPurchaseResult(false);
            while (result != null)
            {
                // 支付成功（如果支付失败不用处理）
                if (result.code == 0)
                {
                    IAPItem iapItem = iapConf.GetIAPItemByID(result.iapKey);
                    if (iapItem == null)
                    {
                        // 注销当前结果
                        purchaseHelper.RemovePurchaseResult(result);
                    }
                    else
                    {
                        PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(MTPurchaseResult.Succ, iapItem));
                        return true;
                    }
                }
                else
                {
                    purchaseHelper.RemovePurchaseResult(result);
                }
                result = purchaseHelper.GetFristPurchaseResult(false);
            }
        }
        return false;
    }
}
