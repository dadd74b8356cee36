/*
 * Plays a reward Spine animation as a small state machine. Init resets the transform, stores the
 * two callbacks and enters Waiting with the animation hidden; the caller then sets In. When "in"
 * completes the state becomes Still, which calls the first callback and loops "still". After the
 * caller sets Out, the end of "out" moves to Over, which calls the second callback and hides the
 * animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class FindDucksActivityLvRewardUI : MonoBehaviour {

	[SerializeField]
	private SkeletonGraphic _anim;

	public enum State
	{
		None,
		Waiting,        //正常状态
		In,             //动画下来
		Still,
		Out,            //结束动画
		Over,
	}
	private State _state;

	//RewardItem自己的动作做完之后需要结算
	//Finished的回调
	Action _inOver;

	//RewardItem自己的动作做完之后需要销毁
	//销毁的回调
	Action _outOver;

	// Use this for initialization
	void Start () {
		_anim.AnimationState.Complete += OnAnimCompelete;
		_state = State.None;
	}
	
	void OnDestroy () {
		_anim.AnimationState.Complete -= OnAnimCompelete;
	
	}

	public void Init(Action inOver, Action outOver)
	{
		_inOver = inOver;
		_outOver = outOver;

		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
		GetComponent<RectTransform>().offsetMin = Vector2.zero;
		GetComponent<RectTransform>().offsetMax = Vector2.zero;

		SetState(State.Waiting);
	}

	public void SetState(State s)
	{
		// Repeating the current state does nothing, so each callback fires at most once per
		// transition.
		if (_state == s)
			return;
		
		_state = s;

		switch (_state)
		{
		case State.Waiting:
			_anim.gameObject.SetActive(false);
			break;
		case State.In:
			_anim.gameObject.SetActive(true);
			
			_anim.AnimationState.SetAnimation(0, "in", false);

			break;          
		case State.Still:
			//动画播完，调用结束的回调函数
			_inOver();
			_anim.AnimationState.SetAnimation(0, "still", true);
			break;
		case State.Out:
			_anim.AnimationState.SetAnimation(0, "out", false);
			break;
		case State.Over:
			//动画播完，调用结束的回调函数
			_outOver();
			_anim.gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Only the ends of "in" and "out" advance the state; the looping "still" track is ignored.
	/// </summary>
	private void OnAnimCompelete(Spine.TrackEntry trackEntry)
	{
		switch (_state)
		{
		case State.In:
			SetState(State.Still);
			break;
        case State.Still:
            break;
		case State.Out:
			SetState(State.Over);
			break;

		case State.Over:
			
			break;
		}
	}
}
