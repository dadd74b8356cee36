using UnityEngine;
using QuabeRex;
using QuabeRex.Purchase;

/// <summary>
/// Tells the result of a purchase (paid, failed, server error, invalid) for the item bought. Closing
/// a paid result takes it off the billing helper's list of paid purchases and gives the item's
/// rewards; a purchase still waiting behind another is given when its own notice is closed.
/// </summary>
public class PurchasePromptBox : PopupPanel
{
    public GameObject succView;
    public GameObject failedView;
    public GameObject serverErrorView;
    public GameObject invalidView;

    /// <summary>
    /// Name of the item; its key ends with the item's iapKey.
    /// </summary>
    public UITextLanguage itemName;

    private PurchasePromptBoxInfo _info;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _info = _popupPanelAnimInfo.data as PurchasePromptBoxInfo;
        succView.SetActive(_info.type == MTPurchaseResult.Success);
        failedView.SetActive(_info.type == MTPurchaseResult.Failed);
        serverErrorView.SetActive(_info.type == MTPurchaseResult.ServerError);
        invalidView.SetActive(_info.type == MTPurchaseResult.Invalid);
        if (itemName != null && _info.item != null)
        {
            itemName.langKeyTail = _info.item.iapKey;
        }
    }

    public void OnOk()
    {
        if (_info.type == MTPurchaseResult.Success && PurchaseBillingHelper.Instance != null && _info.item != null)
        {
            PurchaseResult result = PurchaseBillingHelper.Instance.GetFristPurchaseResult(false);
            if (result != null && result.code == PurchaseResult.RESULT_BILLING_OK && result.iapKey == _info.item.iapID)
            {
                PurchaseBillingHelper.Instance.RemovePurchaseResult(result);
                UserModel user = Singleton<GameManager>.Instance.User;
                foreach (SystemAwardItem award in _info.item.awardItems)
                {
                    user.GetAward(award, TrackGotSource.none);
                }
                Singleton<GameManager>.Instance.SaveData();
            }
        }
        PopupPanelManager.Current.HidePurchasePromptBox(this, _info);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnOk();
        return true;
    }
}
