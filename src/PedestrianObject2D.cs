/*
 * Spine-animated walker with separate up and down skeletons. On each move it plays the walk
 * animation on both and shows whichever one matches the direction of travel.
 */
using QuabeRex.Actions;
using Spine.Unity;
using UnityEngine;

public class PedestrianObject2D : PedestrianObjectBase
{
	[SerializeField, Tooltip ("向下移动的动画名")]
	private SkeletonAnimation _moveDownAnim;

	[SerializeField, Tooltip ("向上移动的动画名")]
	private SkeletonAnimation _moveUpAnim;

	[SerializeField, Tooltip ("移动动画名")]
	private string _moveAnimName;

	/// <summary>
	/// Sets the animation on track 0 of both skeletons, so both run the same animation whichever
	/// one is visible.
	/// </summary>
	protected override void PlayAnim(string anim, bool isLoop)
    {
		base.PlayAnim (anim, isLoop);
		if (_moveUpAnim != null && _moveUpAnim.AnimationState != null) {
			_moveUpAnim.AnimationState.SetAnimation(0, anim, isLoop);
		}
		if (_moveDownAnim != null && _moveDownAnim.AnimationState != null) {
			_moveDownAnim.AnimationState.SetAnimation(0, anim, isLoop);
		}
    }

	protected override void OnChangeToMoveStatus()
    {
        base.OnChangeToMoveStatus();
		// The duration keeps the speed constant: 6 units at a moveSpeed of 2 takes 3 seconds. The
		// object snaps to the start first, and the callback sets Done after MTMoveTo completes.
		float time = (_desPos - _startPos).magnitude / moveSpeed;
		transform.position = _startPos;
		gameObject.RunActions (new MTFiniteTimeAction[] {
			new MTMoveTo(time, _desPos, true),
			new MTCallFunc (() => {
				ChangeStatus(Status.Done);
			})
		});
		PlayAnim(_moveAnimName, true);
		// Travel toward negative z shows the down skeleton; zero or positive z shows the up one.
		_moveDownAnim.gameObject.SetActive (_dir.z < 0);
		_moveUpAnim.gameObject.SetActive (_dir.z >= 0);
    }

	protected override void OnChangeToTurnAroundStatus ()
    {
        base.OnChangeToTurnAroundStatus ();
    }

	void OnDestroy()
	{
		gameObject.StopAllActions ();
	}
}
