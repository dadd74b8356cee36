/*
 * Popup that hides itself through the panel manager on close, on OK, or on an escape the base
 * allows; each path makes the same call.
 */
using UnityEngine;


public class FacebookConnectedBox : PopupPanel {

	public FacebookConnectedBox()
	{
	}

	public void OnClose()
	{
		PopupPanelManager.Current.HideFacebookConnectedBox(this);
	}

	public void OnOk()
	{
		PopupPanelManager.Current.HideFacebookConnectedBox(this);
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}
		this.OnClose();
		return true;
	}
}
