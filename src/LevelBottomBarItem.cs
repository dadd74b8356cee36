/*
 * In-level prop button for one PropsType. Setting Show stores the flag and redraws. UpdateView
 * picks a count, a plus icon, a partly locked count or nothing, from the unlock state and the
 * owned amount. A click with no props owned opens the buy box. Otherwise Add5Moves is applied here
 * directly, and the press goes to the bottom bar unless a tutorial blocks it.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;


public class LevelBottomBarItem : MonoBehaviour {

	public Image daojuImage;

	public PropsType type;

	public Image LockedBG;
	public Image LockedHalfBG;
	public GameObject numBg;
	public Text numText;
	public GameObject plusIcon;

	bool _show = false;

	public bool Show {
		set {
			_show = value;
			UpdateView ();
		}
	}

	public void UpdateView() {
		gameObject.SetActive (_show);
		if (!_show) {
			return;
		}

		bool unlocked = PropConfig.Current.IsPropUnlock(type, Singleton<GameManager>.Instance.User.CurrMaxLevel );
		int num = Singleton<GameManager>.Instance.User.GetProp(type, true);

		if (unlocked) {
			LockedBG.gameObject.SetActive(true);
			LockedHalfBG.gameObject.SetActive(false);
			daojuImage.gameObject.SetActive(true);
			
			if(  num > 0  ) {
				plusIcon.SetActive (false);
				numBg.SetActive(true);
				numText.text = num.ToString();
			} else {
				numBg.SetActive(false);
				plusIcon.SetActive (true);
			}
		} else {

			// While the prop is locked, only the amount above its initial count is shown. Example:
			// 3 owned with an initial count of 2 shows 1 on the half background, while 2 owned
			// hides everything.
			num -= PropConfig.Current.GetPropInitNum(type);

			if( num > 0) {
				LockedBG.gameObject.SetActive(false);
				LockedHalfBG.gameObject.SetActive(true);
				LockedHalfBG.GetComponentInChildren<Text>().text =  num.ToString();
			} else {
				numBg.SetActive(false);
				plusIcon.SetActive (false);
				LockedBG.gameObject.SetActive(false);
				LockedHalfBG.gameObject.SetActive(false);
				daojuImage.gameObject.SetActive(false);
			}
		}
	}


	public void OnCliked() {
		if (!_show) return ;

		LevelController controller = LevelController.Current;
		// Taps are ignored while the controller reports it cannot be operated; with no controller
		// the tap goes on.
		if( controller != null && !controller.IsOperatable(true) ) {
			return;
		}

		if ( !PropConfig.Current.IsPropUnlock(type, Singleton<GameManager>.Instance.User.CurrMaxLevel)) {
			return;
		}

		if ( Singleton<GameManager>.Instance.User.GetProp(type, true) <= 0) {
			PopupPanelManager.Current.ShowPropBuyBox(new PropBuyInfo((int)type, 2, null), PopupPanelWayType.Normal);
			Singleton<TutorManager>.Instance.TutoDone();
			return ;
		} else {

			if (type == PropsType.Add5Moves) {
				// Add5Moves adds the moves and broadcasts the new total before spending one prop.
				LevelController.Current.level.moves += 5;
				EventManager.ExecuteEvent<int>(LevelTopBar.MOVES_START_UPDATE, LevelController.Current.level.moves);
				Singleton<GameManager>.Instance.User.ReduceProp (PropsType.Add5Moves, 1, TrackGotSource.none);
			} else if (LevelController.Current.CanUsePropWhenShowTutor && TutorManager.isTutorAct ()) {
				Singleton<TutorManager>.Instance.TutoDone ();
			}

			//local standalone ,not hint to server
			if (LevelController.Current.CanUsePropWhenShowTutor || !TutorManager.isTutorAct()) {
				LevelBottomBar.Current.Press (this);
			}
		}
	}

}
