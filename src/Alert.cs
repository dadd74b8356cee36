/*
 * Shows a message popup whose text and button callbacks come from the AlertInfo passed as the
 * panel's show data. Each button runs its own callback if one was set, then closes the panel
 * through the popup manager.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class Alert : PopupPanel {
	/// <summary>
	/// Escape is handled only when an escape callback was given: that callback runs and the panel
	/// closes. Otherwise the method returns false and the panel stays open.
	/// </summary>
	public override bool CanEscape() {
		if (_alertInfo.escapeEvent != null) {
			_alertInfo.escapeEvent();
			DefalutAction();
			return true;
		}
		return false;
	}

	public Text txtMessage;

	private AlertInfo _alertInfo;

	protected override void OnShowEffectStart() {
		base.OnShowEffectStart();
		_alertInfo = _popupPanelAnimInfo.data as AlertInfo;
		txtMessage.text = _alertInfo.content;
	}

	public void DefalutAction() {
		PopupPanelManager.Current.HideAlert(this, _popupPanelAnimInfo.trackV1, PopupPanelCloseType.Close);
	}

	public void onBtEnsure() {
		if (_alertInfo.onEnsure != null) {
			_alertInfo.onEnsure();
		}

		DefalutAction();
	}

	public void onBtCancel() {
		if (_alertInfo.onCancel != null) {
			_alertInfo.onCancel();
		}

		DefalutAction();
	}

	public void onBtClose() {
		if (_alertInfo.onClose != null) {
			_alertInfo.onClose();
		}

		DefalutAction();
	}
}
