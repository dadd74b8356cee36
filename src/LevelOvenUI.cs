/*
 * Drives the in-level oven spine, which fills as cakes are collected and opens when the target
 * count is reached. Track 0 carries the oven's state animations, while track 1 holds the progress
 * animation frozen at TimeScale 0 and scrubbed by hand. AddTarget plays the collect animation and
 * counts a cake; DelayAddProgress sets a new progress time half a second later, and LateUpdate
 * moves toward it over 0.6 s. OnAnimCompelete opens the oven after the collect that reaches the
 * target.
 */
using UnityEngine;
using System.Collections;
using QuabeRex;
using QuabeRex.Actions;
using Spine;
using Spine.Unity;

public class LevelOvenUI : MonoBehaviour {
	public const string ANIM_NAME_STILL_CLOSED = "still_1";
	public const string ANIM_NAME_STILL_OPENED = "still_2";
	
	public const string ANIM_NAME_GROGRESS_GROWING = "plus";
	public const string ANIM_NAME_COLLECT = "strike";
	public const string ANIM_NAME_OPEN = "open";
	
	public const float GROGRESS_ANIM_TIME = 3.333333f;
	public const float DELAY_TIME_ADDPROGRESS = 0.5f;
	public const float PROGRESS_GROWING_TIME = 0.6f;
	
	/// <summary>
	/// Set by the latest Awake, so current refers to the most recently awakened oven.
	/// </summary>
	private static LevelOvenUI _current;

	[SerializeField]
	private SkeletonGraphic _even=null;
	private float _progressTimePointBeforeGrowing = 0;
	[HideInInspector]
	public int targetCount = 0;
	[HideInInspector]
	public int currentCount = 0;
	public Transform cakeFlyTarget;
	public Transform cakeFlyCtlEnd;
	
	private TrackEntry _progressAnimTrackEntry;
	private float _progressTimePointTarget = 0;
	private float _progressGrowPassTime = 0;

	public static LevelOvenUI current {
		get {
			return _current;
		}
	}

	void Awake()
	{
		_current = this;

		if(_even==null)
		{
			_even = GetComponentInChildren<SkeletonGraphic>(true);
		}
		currentCount = 0;
	}
	
	void Start () {
		_even.AnimationState.Complete += OnAnimCompelete;
		_even.AnimationState.SetAnimation(0, ANIM_NAME_STILL_CLOSED, false);
		// TimeScale 0 stops track 1 from advancing by itself; its TrackTime becomes a progress bar
		// from 0 to GROGRESS_ANIM_TIME.
		_progressAnimTrackEntry = _even.AnimationState.SetAnimation(1, ANIM_NAME_GROGRESS_GROWING, false);
		_progressAnimTrackEntry.TimeScale = 0;
		_progressAnimTrackEntry.TrackTime = 0;

		targetCount = BakeActivityConfig.Current.GetMinCakePieceCount();

		// The cake skin is applied only when the activity can give awards in this level; a bad or
		// empty skin is only logged, and a null Skeleton returns from Start.
		if (QuabeRex.Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.HappyCooking, QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus))
		{
			var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.HappyCooking);
			if (controller != null && controller is BakeActivityController)
			{
				BakeActivityController bakeController = controller as BakeActivityController;
				string skin = bakeController.GetLevelCakeSkin();
				if (!string.IsNullOrEmpty(skin))
				{
				    try
				    {
                        if (_even.Skeleton == null)
                        {
                            MTDebug.LogError("LevelOvenUI::_anim.Skeleton 为空");
                            return;
                        }
				        _even.Skeleton.SetSkin(skin);

                    }
                    catch
				    {
				        MTDebug.LogError("找不到糕点皮肤：" + skin);
                    }
				
				}
				else
				{
					MTDebug.LogError("找不到糕点皮肤：(空)");
				}
			}
		}
	}
	
	void OnAnimCompelete(TrackEntry trackEntry)
	{
		if(gameObject==null)
		{
			return;
		}

		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		if(trackEntry==null || trackEntry.Animation==null)
		{
			return;
		}

		if(_even.AnimationState==null)
		{
			return;
		}

		if (trackEntry.Animation.Name == ANIM_NAME_COLLECT)
		{
			if (currentCount == targetCount)
			{
				// Open is set on both tracks, replacing the frozen progress animation on track 1.
				_even.AnimationState.SetAnimation(0, ANIM_NAME_OPEN, false);

				_even.AnimationState.SetAnimation(1, ANIM_NAME_OPEN, false);
			}
		}
		else if (trackEntry.Animation.Name == ANIM_NAME_OPEN)
		{
			_even.AnimationState.SetAnimation(0, ANIM_NAME_STILL_OPENED,false);
		}
	}
	
	private IEnumerator DelayAddProgress()
	{
		if (_progressAnimTrackEntry == null)
		{
			yield break;
		}
		yield return new WaitForSeconds(DELAY_TIME_ADDPROGRESS);
		// Progress maps the count onto the animation length: with a target of 4 and 1 collected, 1
		// × 3.333333 / 4 ≈ 0.833 s.
		_progressTimePointTarget = currentCount * GROGRESS_ANIM_TIME / targetCount;
		_progressGrowPassTime = 0;
		// Growth restarts from the current TrackTime, so the bar stays continuous if a new target
		// arrives mid-growth.
		_progressTimePointBeforeGrowing = _progressAnimTrackEntry.TrackTime;
	}
	
	void LateUpdate()
	{
		// Interpolates linearly from the start point to the target; the elapsed time is clamped so
		// the last step lands exactly on the target.
		if (_progressGrowPassTime < PROGRESS_GROWING_TIME)
		{
			_progressGrowPassTime += Time.deltaTime;
			if (_progressGrowPassTime >= PROGRESS_GROWING_TIME)
			{
				_progressGrowPassTime = PROGRESS_GROWING_TIME;
			}
			_progressAnimTrackEntry.TrackTime = _progressTimePointBeforeGrowing + (_progressTimePointTarget - _progressTimePointBeforeGrowing) * _progressGrowPassTime / PROGRESS_GROWING_TIME;
		}
	}
	
	public void AddTarget()
	{
		if(gameObject==null)
		{
			return;
		}
		
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		// Nothing happens once the target is reached or when no target is set, so currentCount
		// never exceeds targetCount here.
		if (targetCount <= 0 || currentCount >= targetCount)
		{
			return;
		}
		_even.AnimationState.SetAnimation(0, ANIM_NAME_COLLECT, false);
		currentCount++;
		StartCoroutine(DelayAddProgress());
	}

	public void CheatCompelete()
	{
		// In cheat mode the oven fills at once; a single collect animation and progress step cover
		// the whole jump.
		if (!GameManager.Instance.IsCheat)
		{
			return;
		}

		if (targetCount <= 0 || currentCount >= targetCount)
		{
			return;
		}
		currentCount = targetCount;
		_even.AnimationState.SetAnimation(0, ANIM_NAME_COLLECT, false);
		StartCoroutine(DelayAddProgress());
	}
}
