/*
 * Gift preview popup that tracks "giftBoxPre" with flag 0 when shown and flag 1 when hidden, each
 * time with the IAP key and ID.
 */
using UnityEngine;

public class HalloweenGiftPreOpenBox : PopupPanel {

	private IAPItem _iapItem;

	public HalloweenGiftPreOpenBox()
	{
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();

		// The panel data must be a DiamondPayItem, or the cast gives null and the next line
		// throws. The looked-up item is kept so the hide event reports the same key and ID.
		var data = _popupPanelAnimInfo.data as DiamondPayItem;
		_iapItem = IAPConfig.Current.GetIAPItemByKey (data.iapKey);
		Tracker.Instance.Track ( "giftBoxPre", new string[]{"0", _iapItem.iapKey, _iapItem.iapID});
	}

	protected override void OnHideEffectStart()
	{
		base.OnHideEffectStart();
		Tracker.Instance.Track ( "giftBoxPre", new string[]{"1", _iapItem.iapKey, _iapItem.iapID});
	}

	public void Close(){
		PopupPanelManager.Current.HideHalloweenGiftPreOpenBox (this, PopupPanelCloseType.Close);
	}
}
