/*
 * Preview popup shown before a gift pack purchase. On show it finds the IAP item for the
 * DiamondPayItem passed as data, hides the time info and logs a "giftBoxPre" event with "0". On
 * hide it logs the same event with "1" for the same item.
 */
using UnityEngine;
using QuabeRex;

/// <summary>
/// 鲜花礼包购买前预览界面
/// </summary>
public class DayOfTheDeadGiftPreOpenBox : PopupPanel
{
    private IAPItem _iapItem;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        DiamondPayItem info = _popupPanelAnimInfo.data as DiamondPayItem;
        _iapItem = IAPConfig.Current.GetIAPItemByKey(info.iapKey);
        Transform goTr = transform.Find("Content/TimeInfo");
        goTr.gameObject.SetActive(false);
        Tracker.Instance.Track("giftBoxPre", new string[] { "0", _iapItem.iapKey, _iapItem.iapID });
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        // Relies on _iapItem having been set during show.
        Tracker.Instance.Track("giftBoxPre", new string[] { "1", _iapItem.iapKey, _iapItem.iapID });
    }

    public void Close()
    {
        PopupPanelManager.Current.HideDayOfTheDeadGiftPreOpenBox(this, PopupPanelCloseType.Close);
    }
}
