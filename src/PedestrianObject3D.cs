/*
 * Animator-driven walker that moves from start to destination at moveSpeed, faces its direction of
 * travel, and marks itself Done on arrival.
 */
using QuabeRex.Actions;
using UnityEngine;

public class PedestrianObject3D : PedestrianObjectBase
{
	[SerializeField]
	private Animator _animator;

	[SerializeField]
	private string _moveAnimName;

	[SerializeField]
	private string _rotateAnimName;

	[SerializeField]
	private float _rotateSpeed;

	protected override void OnChangeToMoveStatus()
    {
        base.OnChangeToMoveStatus();
		// Same timing as the 2D walker, distance over moveSpeed: 10 units at 2 per second takes 5
		// seconds.
		float time = (_desPos - _startPos).magnitude / moveSpeed;
		transform.position = _startPos;
		gameObject.RunActions (new MTFiniteTimeAction[] {
			new MTMoveTo(time, _desPos, true),
			new MTCallFunc (() => {
				ChangeStatus(Status.Done);
			})
		});
		PlayAnim(_moveAnimName, true);
		// Turns the model to face _dir at once, with no gradual rotation.
		gameObject.transform.forward = _dir;
    }

	void OnDestroy()
	{
		gameObject.StopAllActions ();
	}

	protected override void OnChangeToTurnAroundStatus ()
    {
        base.OnChangeToTurnAroundStatus ();
    }

    protected override void PlayAnim(string anim, bool isLoop)
    {
        base.PlayAnim (anim, isLoop);

        // Logs and returns when no Animator is assigned; the base call has already run by then.
        if (_animator == null)
        {
            MTDebug.LogError("_animator is null!");
            return;
        }
        _animator.Play(anim);
    }
}
