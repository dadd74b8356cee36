/*
 * One day cell in the daily bonus strip; SetState toggles six child objects to show one of three
 * states.
 */
using UnityEngine;


public class HopUIDailyBonusCell : MonoBehaviour {

	public enum State
	{
		Closed = 0,
		CurrentDaySelected = 1,
		Opened = 2,
	}

	public GameObject bgSelected;
	public GameObject boxOpened;
	public GameObject boxClosed;
	public GameObject checkMark;
	public GameObject titleNormal;
	public GameObject titleSelected;

	State _state;

	/// <summary>
	/// Closed and CurrentDaySelected both show the closed box. The current day adds the selected
	/// background and title. Opened swaps in the open box and the check mark. A value outside the
	/// enum leaves every object as it was.
	/// </summary>
	public void SetState(State state){
		_state = state;

		switch (_state) {
		case State.Closed:
			bgSelected.SetActive (false);
			boxOpened.SetActive (false);
			boxClosed.SetActive (true);
			checkMark.SetActive (false);
			titleNormal.SetActive (true);
			titleSelected.SetActive (false);
			break;

		case State.CurrentDaySelected:
			bgSelected.SetActive (true);
			boxOpened.SetActive (false);
			boxClosed.SetActive (true);
			checkMark.SetActive (false);
			titleNormal.SetActive (false);
			titleSelected.SetActive (true);
			break;

		case State.Opened:
			bgSelected.SetActive (false);
			boxOpened.SetActive (true);
			boxClosed.SetActive (false);
			checkMark.SetActive (true);
			titleNormal.SetActive (true);
			titleSelected.SetActive (false);
			break;
		}

	}


}
