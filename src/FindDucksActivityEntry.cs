/*
 * Drives the map entry icon for the ducks daily event, which holds a progress bar, a count label,
 * a time label and "+1" and heart Spine animations. UpdateView creates the icon from its asset
 * bundle prefab once, then resets the shown count to the ducks found minus those already rewarded.
 * AddOneDuck raises the shown count by one with a tween and wraps it past REWARD_DUCK_COUNT. When
 * the tween ends and no flying duck instance is left, it plays the heart animation if the
 * threshold was reached, then calls SetDisplayCount to resync. If the entry group is folded with
 * other entries showing, the add waits until the group reports Expanded.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class FindDucksActivityEntry : ActivityEntry
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only if it still points at this object; the flying
	/// ducks read it to find their target.
	/// </summary>
	public static FindDucksActivityEntry Instance{ get; private set; }

	private GameObject _icon;

	private MaskedProgressBar _progressBar;
	private UnityEngine.UI.Text _countLabel;
	private UnityEngine.UI.Text _timeLabel;
	private SkeletonGraphic _plusSkeleton;
	private SkeletonGraphic _heartSkeleton;

	/// <summary>
	/// Count shown within one reward cycle, advanced locally by AddOneDuck and rewritten by
	/// SetDisplayCount.
	/// </summary>
	private int _curDisplayCount;
	/// <summary>
	/// Set when an add is held back because the group is folded; consumed in OnContentStateChanged.
	/// </summary>
	private bool _addOneDuckAfterShown;
	/// <summary>
	/// Once set it stays true across further adds until the heart animation actually plays.
	/// </summary>
	private bool _heartStrike;

	private ActivityController _controller;
	private FindDucksActivityUserModel _userModel;

	public override ActivityType GetActivityType()
	{
		return ActivityType.DailyEvent_Ducks;
	}

	protected override void Awake()
	{
		base.Awake();

		Instance = this;
	}

	public override void UpdateView(bool isCanShow)
	{
		isPlayingAnim = false;
		if (!isCanShow)
		{
			Hide(false);
			return;
		}

		_controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Ducks, false);
		if(_controller != null)
		{
			_userModel = _controller.GetUserModel<FindDucksActivityUserModel>();

			// The prefab is loaded and instantiated only on the first successful call; later calls
			// reuse _icon and its child lookups.
			if (_icon == null)
			{
				GameObject prefab = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapEntryIcon.prefab");

				if (prefab != null)
				{
					_icon = GameObject.Instantiate(prefab);
					_icon.transform.SetParent(GetContent());

					_icon.transform.localPosition = Vector3.zero;
					_icon.transform.localScale = Vector3.one;
					_icon.transform.localEulerAngles = Vector3.zero;

					_progressBar = _icon.GetComponent<MaskedProgressBar>();
					_progressBar.MaxValue = FindDucksActivityController.REWARD_DUCK_COUNT;
					_countLabel = _icon.transform.Find("ProgressText").GetComponent<UnityEngine.UI.Text>();
					_timeLabel = _icon.transform.Find("timeText").GetComponent<UnityEngine.UI.Text>();
					_plusSkeleton = _icon.transform.Find("+1").GetComponent<SkeletonGraphic>();
					_heartSkeleton = _icon.transform.Find("heart").GetComponent<SkeletonGraphic>();
				}
			}
		}

		if (_icon != null && _userModel != null)
		{
			Show();

			// For example, were REWARD_DUCK_COUNT 5, then 12 ducks with 2 awards received shows 12
			// - 2*5 = 2, that is "2/5".
			FindDucksActivityEntry.Instance.SetDisplayCount(_userModel.ducksCount - _userModel.awardReceivedCount * FindDucksActivityController.REWARD_DUCK_COUNT);
		}
		else
		{
			Hide(false);
		}
	}

	public void SetDisplayCount(int count)
	{
		isPlayingAnim = false;
		// This ends every animation chain, so it clears the playing flag and hides the "+1"
		// effect.
		if (_plusSkeleton.gameObject.activeSelf)
		{
			_plusSkeleton.gameObject.SetActive(false);
		}

		if (_countLabel != null)
		{
			_countLabel.text = count + "/" + _progressBar.MaxValue;
		}

		if (_progressBar != null)
		{
			_progressBar.SetValueImmedia(count);
		}

		_curDisplayCount = count;
	}

	public void AddOneDuck(bool addAfterShown)
	{
		if (_icon != null)
		{
			isPlayingAnim = true;

			// The add is held back only when called with addAfterShown, more than one entry is
			// active and the group is not Expanded.
			if (addAfterShown && entryGroup.GetActiveEntriesCount() > 1 && entryGroup.contentState != MapButtonEntryGroupContent.State.Expanded)
			{
				_addOneDuckAfterShown = true;
				return;
			}

			// plus one
			if (_plusSkeleton != null)
			{
				_plusSkeleton.gameObject.SetActive(true);
				_plusSkeleton.AnimationState.SetAnimation(0, "strike", false);
			}

			FindDucksActivityUserModel userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks);

			_curDisplayCount += 1;
			// Reaching exactly the reward count marks the heart strike, even if a later add in the
			// same burst wraps the count.
			_heartStrike = _heartStrike || _curDisplayCount == FindDucksActivityController.REWARD_DUCK_COUNT;

			// Example with a reward count of 5: a shown count of 5 becomes 6 here and wraps to 1.
			if (_curDisplayCount > FindDucksActivityController.REWARD_DUCK_COUNT)
			{
				_curDisplayCount -= FindDucksActivityController.REWARD_DUCK_COUNT;
			}

			// progress
			if (_progressBar != null)
			{
				// After a wrap the bar is ahead of the new value, so it snaps to 0 first and the
				// tween always runs forward.
				if (_progressBar.CurrValue > _curDisplayCount)
				{
					_progressBar.SetValueImmedia(0);
				}
				_progressBar.SetValueTween(_curDisplayCount, OnProgressBarAnimComplete);
			}

			if (_countLabel != null)
			{
				_countLabel.text = string.Format("{0}/{1}", _curDisplayCount, _progressBar.MaxValue);
			}
		}
	}

	private void OnProgressBarAnimComplete()
	{
		// Only a completion that finds no flying duck instance left goes on, so a burst of ducks
		// ends with a single heart or resync.
		if (FindDucksActivityMapDuckFly.instanceCount == 0)
		{
			// A full bar wraps to 0, so the final SetDisplayCount starts the next cycle empty.
			if (_curDisplayCount >= FindDucksActivityController.REWARD_DUCK_COUNT)
			{
				_curDisplayCount -= FindDucksActivityController.REWARD_DUCK_COUNT;
			}

			if (_heartStrike)
			{
				_heartStrike = false;
				_heartSkeleton.AnimationState.SetAnimation(0, "strike", false);
				// The handler is added for each heart play and removed again in
				// OnHeartAnimComplete, so it runs once.
				_heartSkeleton.AnimationState.Complete += OnHeartAnimComplete;
			}
			else
			{
				// Invoked by name after 0.5 seconds; OnDisable and OnDestroy cancel this pending
				// call.
				Invoke("OnAnimComplete", 0.5f);
			}
		}
	}

	private void OnHeartAnimComplete(Spine.TrackEntry trackEntry)
	{
		if (_heartSkeleton != null)
		{
			_heartSkeleton.AnimationState.Complete -= OnHeartAnimComplete;
			_heartSkeleton.AnimationState.SetAnimation(0, "still", false);
		}

		OnAnimComplete();
	}

	private void OnAnimComplete()
	{
		SetDisplayCount(_curDisplayCount);
	}

	public override void OnClick()
	{
		base.OnClick();

		// The main UI opens only while the activity period is Started.
		if (_controller != null && _controller.GetPeriod() == ActivityPeriod.Started)
		{
            PopupPanelManager.Current.ShowFindDucksActivityMainUI(false);
		}
	}

	public override void OnContentStateChanged(MapButtonEntryGroupContent.State fromState, MapButtonEntryGroupContent.State toState)
	{
		base.OnContentStateChanged(fromState, toState);

		if (toState == MapButtonEntryGroupContent.State.Expanded && _addOneDuckAfterShown)
		{
			// Passing false means this replayed add cannot be held back a second time.
			AddOneDuck(false);
			_addOneDuckAfterShown = false;
		}
	}

	private void OnDisable()
	{
		if (IsInvoking("OnAnimComplete"))
			CancelInvoke("OnAnimComplete");
		isPlayingAnim = false;
	}

	private void OnDestroy()
	{
		if (IsInvoking("OnAnimComplete"))
			CancelInvoke("OnAnimComplete");
		isPlayingAnim = false;

		if (Instance == this)
		{
			Instance = null;
		}
	}

	protected override ActivityUserModel GetUserModel()
	{
		return _userModel;
	}

	protected override Text GetTimeLabel()
	{
		return _timeLabel;
	}
}
