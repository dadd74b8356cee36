/*
 * Label for one plank target. It listens for UPDATE_PLANK_NUM and, only when both the index and
 * the target ID match those from InitTarget, shows the new number and plays a short
 * shrink-and-restore pulse.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Actions;


public class LevelPlankTargetNumView : MonoBehaviour {

	public const string UPDATE_PLANK_NUM = "Update_Plank_Num_Display";
	public const string PREFAB_PATH = "Level/GridText/PlankTargetNumText";
	#region UI

	[SerializeField] Text _plankNumText;

	#endregion

	int _index;
	string _targetID;

	public void InitTarget(int index, string targetID)
	{
		_index = index;
		_targetID = targetID;
	}

	void Awake()
	{
		EventManager.RegisterEvent<int, string,string>(UPDATE_PLANK_NUM, UpdatePlankNum);
	}

	void OnDestroy()
	{
		EventManager.UnregisterEvent<int,string, string>(UPDATE_PLANK_NUM, UpdatePlankNum);
	}


	void UpdatePlankNum(int index, string targetID, string num)
	{
		if(_targetID != targetID || index != _index) return;

		_plankNumText.text = num;
		// Running actions are stopped first so repeated updates don't stack scale animations.
		_plankNumText.gameObject.StopAllActions();

		_plankNumText.gameObject.RunActions(new MTScaleTo(0.1f, 0.6f,0.6f,1.0f),new MTScaleTo(0.1f, 1.0f,1.0f,1.0f));
	}
}
