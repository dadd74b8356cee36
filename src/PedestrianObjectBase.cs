/*
 * State holder for a walking figure. Move stores the path and switches to Moving, which calls the
 * subclass hook that starts the motion; subclasses set Done when the motion ends.
 */
using QuabeRex.Actions;
using UnityEngine;

public class PedestrianObjectBase : MonoBehaviour
{
	public enum Status
	{
		Init,
		Moving,
		TurnAround,
		Done
	}

	public bool isInfinite;

	/// <summary>
	/// The subclasses divide distance by this value, so it must be above zero.
	/// </summary>
	public float moveSpeed = 1f;

	protected Status _currentState;

	protected Vector3 _startPos;

	protected Vector3 _desPos;

	protected Vector3 _dir;

	/// <summary>
	/// Init and Done both count as free, so a caller may start a new Move.
	/// </summary>
	public bool IsIdle () 
	{
		return _currentState == Status.Init || _currentState == Status.Done;
	}

	public void SetVisiable(bool isVisiable)
	{
		gameObject.SetActive (isVisiable);
	}

	public void Move(Vector3 startPos, Vector3 desPos)
	{
		_startPos = startPos;
		_desPos = desPos;
		SetVisiable (true);
		_dir = _desPos - _startPos;
		ChangeStatus (Status.Moving);
	}

	void Update()
	{
		StatusUpdate ();
	}

	void OnDestroy()
	{
		gameObject.StopAllActions ();
	}

	void StatusUpdate()
	{
		switch (_currentState)
		{
		case Status.Moving:
			break;
		case Status.TurnAround:
			break;
		}
	}

	protected virtual void OnChangeToMoveStatus()
	{
	}

	protected virtual void OnChangeToTurnAroundStatus ()
	{
	}

	/// <summary>
	/// A switch to the current state is ignored, so calling Move while already Moving stores the
	/// new path but does not restart the motion.
	/// </summary>
	protected void ChangeStatus(Status status)
	{
		if (status == _currentState)
		{
			return;
		}
		_currentState = status;
		switch (_currentState)
		{
		case Status.Moving:
			OnChangeToMoveStatus ();
			break;
		case Status.TurnAround:
			OnChangeToTurnAroundStatus ();
			break;
		}
	}

	protected virtual void PlayAnim(string anim, bool isLoop)
    {
    }
}
