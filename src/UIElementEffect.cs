/*
 * Plays pluggable show, hide, press, release and breathe animations on a view transform, one at a
 * time. TriggerAction stops the running action and restores the scale, position and rotation saved
 * in Awake before starting the next one. Each action reports back to FinishAction, which clears it
 * and chains into breathe after a show or a release. Show and hide turn input off while they run
 * and can toggle a target object, and a finished show arms an auto-hide countdown that Update runs
 * down.
 */
using UnityEngine;
using UnityEngine.UI;
using Language;
using UnityEngine.Events;
using QuabeRex;

public class UIElementEffect : MonoBehaviour 
{
	public Transform effectView;
	
	public bool activeChange = false;
	public GameObject activeChangeTarget;
	
	public UIElementEffectBaseAction showAction;
	public UIElementEffectBaseAction hideAction;
	public UIElementEffectBaseAction downAction;
	public UIElementEffectBaseAction upAction;
	public UIElementEffectBaseAction breatheAction;
	
	public System.Action<bool> actionFinishCallback;
	
	private Vector3 _scale;
	private Vector3 _position;
	private Vector3 _eulerAngles;
	
	#region Properties
	
	public Vector3 EffectViewOriginalLocalPosition
	{
		get
		{
			return _position;
		}
	}
	
	public Vector3 EffectViewCurrLocalPosition
	{
		get
		{
			if(effectView != null) return effectView.localPosition;
			return Vector3.zero;
		}
	}
	
	public bool IsShowAction
	{
		get
		{
			return _currAction != null && showAction == _currAction;
		}
	}
	public bool IsHideAction
	{
		get
		{
			return _currAction != null && hideAction == _currAction;
		}
	}
	public bool IsUpAction
	{
		get
		{
			return _currAction != null && upAction == _currAction;
		}
	}
	public bool IsDownAction
	{
		get
		{
			return  _currAction != null && downAction == _currAction;
		}
	}
	public bool IsBreatheAction
	{
		get
		{
			return _currAction != null && breatheAction == _currAction;
		}
	}
	
	#endregion 
	
	public void Reset()
	{
		StopEffect();
		// A value of -1 disables the auto-hide countdown.
		_autoHideTimeLeft = -1;
		if(activeChange)
		{
			activeChangeTarget.SetActive(false);
		}
	}
	
	public void StopEffect()
	{
		if(_currAction != null)
		{
			_currAction.StopAction();
			// Interrupted actions still go through the reset, and the callback receives true.
			ResetCurrAction(true);
		}
		if(effectView != null)
		{
			// The transform is restored to its Awake values so that an interrupted action leaves
			// no leftover offset.
			effectView.localScale = _scale;
			effectView.localPosition = _position;
			effectView.localRotation = Quaternion.Euler(_eulerAngles);
		}
	}
	
	private EventTriggerListener _listener;
	private Selectable _selectable;
	public void SetSelectable(bool value)
	{
		if(_listener != null)
		{
			_listener.enabled = value;
		}
		if(_selectable != null)
		{
			_selectable.interactable = value;
		}
	}
	
	public bool IsSelectable()
	{
		// Only the listener's enabled flag counts, so with no listener, presses and releases never
		// trigger.
		if(_listener != null)
		{
			return _listener.enabled;
		}
		return false;
	}
	
	#region Action Finish
	
	private float _autoHideTimeLeft = -1;
	public float autoHideTimeLength = -1;
	
	private void ResetCurrAction(bool interrupt)
	{
		// This runs both on a natural finish and on an interruption, so even a cut-short show
		// turns input back on and arms the auto-hide.
		if(IsShowAction)
		{
			SetSelectable(true);
			_autoHideTimeLeft = autoHideTimeLength;
		}
		else if(IsHideAction)
		{
			if(activeChange)
			{
				activeChangeTarget.SetActive(false);
			}
			SetSelectable(true);
		}
		if(actionFinishCallback != null)
		{
			actionFinishCallback(interrupt);
		}
		// _currAction is cleared last because the Is*Action checks above read it.
		_currAction = null;
	}
	
	private void FinishAction()
	{
		// This is captured before ResetCurrAction clears _currAction. Breathe itself is not
		// included, so a finished breathe does not restart.
		bool continueBreathe = (IsUpAction || IsShowAction);
		
		ResetCurrAction(false);
		
		if(continueBreathe)
		{
			ShowBreathe();
		}
	}
	
	#endregion
	
	#region Action
	
	
	private UIElementEffectBaseAction _currAction;
	private float TriggerAction(UIElementEffectBaseAction action)
	{
		// A null action returns 0 and leaves the running action untouched.
		float effectTime = 0;
		if(action != null)
		{
			// The previous action is stopped before the new one is assigned, so its reset runs
			// against its own type.
			StopEffect();
			_currAction = action;
			if(IsShowAction)
			{
				if(activeChange)
				{
					activeChangeTarget.SetActive(true);
				}
				SetSelectable(false);
			}
			else if(IsHideAction)
			{
				// Any pending auto-hide is cancelled so it cannot fire a second hide.
				_autoHideTimeLeft = -1;
				SetSelectable(false);
			}
			// Whatever StartAction returns is passed back to the callers of ShowAnim and HideAnim.
			effectTime = action.StartAction(effectView, FinishAction);
		}
		return effectTime;
	}
	
	public float ShowAnim()
	{
		return TriggerAction(showAction);
	}
	
	
	public float HideAnim()
	{
		return TriggerAction(hideAction);
	}
	
	public float ShowBreathe()
	{
		return TriggerAction(breatheAction);
	}
	
	public void OnDown(GameObject go)
	{
		if(IsSelectable()) TriggerAction(downAction);
	}
	
	public void OnUp(GameObject go)
	{
		if(IsSelectable()) TriggerAction(upAction);
	}
	
	public void TryDefaultSelectedAction()
	{
		if(downAction == null)
		{
			// Only empty slots are filled, so actions assigned in the Inspector are kept.
			downAction = gameObject.AddComponent<UIElementEffectClickDownAction>();
		}
		if(upAction == null)
		{
			upAction = gameObject.AddComponent<UIElementEffectClickUpAction>();
		}
		if(hideAction == null)
		{
			hideAction = gameObject.AddComponent<UIElementEffectStableAction>();
			((UIElementEffectStableAction)hideAction).delayTime = 1;
		}
		if(_listener == null)
		{
			// The listener is fetched and subscribed only once, so handlers are not added twice.
			_listener = EventTriggerListener.Get(gameObject);
			_listener.onDown += OnDown;
			_listener.onUp += OnUp;
		}
	}
	
	#endregion
	
	void Awake()
	{
		if(effectView == null)
		{
			effectView = transform;
			// The first direct child named "Content" becomes the view. If there is none, the
			// element's own transform is used.
			for(int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if(child.name.CompareTo(UIElementEffectDefaultEffectViewName) == 0)
				{
					effectView = child;
					break;
				}
			}
		}
		
		if(activeChangeTarget == null)
		{
			activeChangeTarget = effectView.gameObject;
		}
		
		// These values are captured once, and StopEffect restores them.
		_scale = effectView.localScale;
		_position = effectView.localPosition;
		_eulerAngles = effectView.localRotation.eulerAngles;
		
		_selectable = GetComponent<Selectable>();
		
		if(_selectable != null)
		{
			// Only elements with a Selectable get the default actions and the press listener.
			TryDefaultSelectedAction();
		}
		
		if(activeChange)
        {
			activeChangeTarget.SetActive(false);
		}
	}
	
	void Update()
	{
		if(_autoHideTimeLeft > 0)
		{
			_autoHideTimeLeft -= Time.deltaTime;
			
			// For example, with autoHideTimeLength at 3, HideAnim fires about three seconds after
			// a show finishes. Non-positive lengths never start a countdown.
			if(_autoHideTimeLeft <= 0)
			{
				HideAnim();
			}
		}
	}
	
	public static string UIElementEffectDefaultEffectViewName = "Content";
}
