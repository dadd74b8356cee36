/*
 * Keeps a full-screen panel that is cached globally in UIManager, starts hidden, and fades in or
 * out on Show and Hide, with the S and H keys also toggling it each frame. Show(float) shows the
 * panel and schedules a Hide through a coroutine, and every Hide invokes onHide.
 */
using System.Collections;
using UnityEngine;
using QuabeRex;
using Language;

public class ConnectingServerCanvas : MonoBehaviour , UICacheInfo
{
	public static ConnectingServerCanvas instance
	{
		get
		{
			// The instance is looked up in the UIManager cache on each access, so it is whichever
			// object Awake registered there.
			return UIManager.Instance.GetCacheGameObject<ConnectingServerCanvas>();
		}
	}
	
	
	private CanvasGroupFade _fade;
	
	void Awake()
	{
		// When the cache rejects this instance, setup stops here, leaving _fade unset and the
		// panel not hidden.
		if(!UIManager.Instance.AddCacheGameObject<ConnectingServerCanvas>(this))
		{
			return;
		}
		_fade = GetComponent<CanvasGroupFade>();
		Hide();
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.S))
		{
			Show();
		}
		else if(Input.GetKeyDown(KeyCode.H))
		{
			Hide();
		}
	}
	
	#region UIShap Cache
	
	
	UIHolderType UICacheInfo.HolderType()
	{
		return UIHolderType.Info;
	}
	
	
	bool UICacheInfo.GlobalCache()
	{
		return true;
	}
	
	GameObject UICacheInfo.CacheGameObject ()
	{
		return gameObject;
	}
	
	#endregion
	
	private bool _isShowing;
	public bool IsShowing
	{
		get
		{
			return _isShowing;
		}
	}
	
	public void Show()
	{
		_isShowing = true;
		gameObject.SetActive(true);
		_fade.FadeInAnim();
	}
	
	public void Show(float autoHideDelayTime)
	{
		// A zero or negative delay does nothing, and the panel is not shown.
		if(autoHideDelayTime <= 0)
		{
			return;
		}
		Show();
		StartCoroutine(DelayHide(autoHideDelayTime));
	}
	
	IEnumerator DelayHide(float delayTime)
	{
		if(delayTime <= 0)
		{
			Hide();
			yield break;
		}
		// For example, Show(2f) hides the panel two seconds later. Hide deactivates the
		// GameObject, which stops this coroutine, so an earlier manual Hide cancels the pending
		// one.
		yield return new WaitForSeconds(delayTime);
		Hide();
	}
	
	public void Hide()
	{
		_isShowing = false;
		gameObject.SetActive(false);
		_fade.FadeOutAnim();
		// This runs on every Hide, including the one called from Awake.
		if(onHide != null)
		{
			onHide();
		}
	}
	
	public System.Action onHide;
}
