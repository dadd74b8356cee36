/*
 * Quit confirmation popup. Continue, or an escape the base allows, hides it with close type Close,
 * while quit calls the game manager's quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using QuabeRex;
using QuabeRex.Actions;


public class GameQuitComfirmBox : PopupPanel {

	public GameQuitComfirmBox()
	{
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}
		// Escape means keep playing, not quit.
		OnContinueClick();
		return true;
	}
	public void OnContinueClick(){
		PopupPanelManager.Current.HideQuitGameConfirmBox(this, PopupPanelCloseType.Close);
	}

	public void OnQuitClick(){
		GameManager.QuitGame ();
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
	}

}
