/*
 * Base for map entry buttons that each stand for one activity type. Subclasses supply the type,
 * the user model and the countdown label. The base asks the ActivityManager singleton for the
 * period and times, shows a pre-open popup when a pre-started entry is clicked, and refreshes the
 * countdown text each frame while showing. CompareTo sinks pre-started entries below the others
 * and, within each band, puts later times first. A static counter per entry group tracks running
 * animations: the first one to start unfolds the group and the last one to finish collapses it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using QuabeRex;

public abstract class ActivityEntry : MapButtonEntry
{
	private bool _isPlayingAnim;
	/// <summary>
	/// Running-animation count per entry group, shared by every entry; entryGroup.index must be 0
	/// to 4 to fit this array.
	/// </summary>
	private static int[] _animatingGroups = new int[5];

	/// <summary>
	/// 活动入口自身的活动类型
	/// </summary>
	/// <returns></returns>
	public abstract ActivityType GetActivityType();

	/// <summary>
	/// 控制活动入口显示逻辑
	/// </summary>
	/// <param name="isCanShow"></param>
	public abstract void UpdateView(bool isCanShow);

	/// <summary>
	/// 获取自身Model
	/// </summary>
	/// <returns></returns>
	protected abstract ActivityUserModel GetUserModel();

	protected abstract Text GetTimeLabel();

	/// <summary>
	/// True while any group still has an animation counted, whichever entry started it.
	/// </summary>
	public static bool hasAnimatingEntry {
		get {
			for (int i = 0; i < 5; ++i) {
				if (_animatingGroups[i] > 0) {
					return true;
				}
			}
			return false;
		}
	}
	
	public bool isPlayingAnim {
		get {
			return _isPlayingAnim;
		}
		set {
			// Only a real change calls the start or finish hook, so setting the same value twice
			// does not count an animation twice.
			if (_isPlayingAnim != value) {
				_isPlayingAnim = value;
				if (_isPlayingAnim) {
					OnAnimStart();
				}
				else {
					OnAnimFinish();
				}
			}
		}
	}
	
	public void OnAnimStart()
	{
		// The first animation in a group unfolds it and later ones only add to the count; e.g. two
		// entries starting gives a count of 2 and one unfold.
		if (_animatingGroups[entryGroup.index] == 0) {
			entryGroup.UnFold();
		}
		_animatingGroups[entryGroup.index]++;
	}
	
	public void OnAnimFinish()
	{
		// A finish with nothing counted is ignored, which keeps the counter from going negative;
		// the group collapses only when the count drops from 1 to 0.
		if (_animatingGroups[entryGroup.index] > 0) {
			_animatingGroups[entryGroup.index]--;
			if (_animatingGroups[entryGroup.index] == 0) {
				entryGroup.Collapse();
			}
		}
	}

	public override void OnContentStateChanged(MapButtonEntryGroupContent.State fromState, MapButtonEntryGroupContent.State toState)
	{
		base.OnContentStateChanged(fromState, toState);
		
		if (toState == MapButtonEntryGroupContent.State.Collapsed) {
			// A collapse also takes one off the group's count, clamped at 0.
			_animatingGroups[entryGroup.index] = Math.Max(0, _animatingGroups[entryGroup.index] - 1);
		}
	}

	public override void OnClick()
	{
		base.OnClick();

		// 预开启
		if(ActivityManager.Instance.GetPeriod(GetActivityType()) == ActivityPeriod.PreStarted) {
			ShowPreOpenPopup();
		}
	}

	/// <summary>
	/// 预开启状态下点击活动入口给的提示，需要各活动提示文字的话需要重载
	/// </summary>
	protected virtual void ShowPreOpenPopup()
	{
		ActivityPreOpenPopupDefault.CreateAndShow(GetActivityType());
	}
	
	public override int CompareTo(MapButtonEntry comparePart)
	{
		int compareResult = base.CompareTo (comparePart);
		// The base ordering wins, and the activity rules below only break its ties.
		if (compareResult != 0) {
			return compareResult;
		}
		
		if (comparePart is ActivityEntry) {
			ActivityEntry comparePart_ = (ActivityEntry)comparePart;

			ActivityPeriod myPeriod = GetPeriod();
			ActivityPeriod comparePeriod = comparePart_.GetPeriod();
			// 优先级2 预开启状态（PreStarted）排在最下方
			if(myPeriod == ActivityPeriod.PreStarted && comparePeriod != ActivityPeriod.PreStarted) {
				// A positive result puts this pre-started entry after one that is not pre-started.
				return 1;
			}
			else if(myPeriod != ActivityPeriod.PreStarted && comparePeriod == ActivityPeriod.PreStarted) {
				return -1;
			}
			
			// 优先级3（预开启入口自身，活动时间到来时再按优先级1比较）
			if(myPeriod == ActivityPeriod.PreStarted && comparePeriod == ActivityPeriod.PreStarted) {
				// When both are pre-started, compare pre-start time, then configured pre-open
				// time, then config ID, each descending; e.g. pre-start 200 against 100 returns
				// -1, so the 200 entry comes first.
				if (GetPreStartTime() == comparePart_.GetPreStartTime()) {
					if (GetConfigPreOpenTime() == comparePart_.GetConfigPreOpenTime())
					{
						return GetConfigID() > comparePart_.GetConfigID() ? -1 : 1;
					}
					return GetConfigPreOpenTime() > comparePart_.GetConfigPreOpenTime() ? -1 : 1;
				}
				return GetPreStartTime() > comparePart_.GetPreStartTime() ? -1 : 1;
			}
			// 优先级1
			if (GetStartTime() == comparePart_.GetStartTime()) {
				if (GetConfigOpenTime() == comparePart_.GetConfigOpenTime())
				{
					return GetConfigID() > comparePart_.GetConfigID() ? -1 : 1;
				}
				return GetConfigOpenTime() > comparePart_.GetConfigOpenTime() ? -1 : 1;
			}
			// Outside the pre-started band, compare start time descending, then configured open
			// time, then config ID, following the same pattern.
			return GetStartTime() > comparePart_.GetStartTime() ? -1 : 1;
		}
		else {
			// A non-activity entry that ties on the base order is logged as an error, and this
			// entry is placed after it.
			MTDebug.LogError("ActivityEntry comparePart is not ActivityEntryType");
			return 1;
		}
	}

	/// <summary>
	/// 获取自身活动类型对应的时期
	/// </summary>
	/// <returns>The period.</returns>
	private ActivityPeriod GetPeriod()
	{
		// Without the manager the period reads as Closed, and the time and ID getters below return
		// their type's maximum. In CompareTo's descending order, such an entry therefore ranks as
		// latest among the non-pre-started entries.
		if (ActivityManager.Instance == null) {
			MTDebug.LogError("ActivityManager.Instance is null when ActivityEntry GetPeriod");
			return ActivityPeriod.Closed;
		}
		return ActivityManager.Instance.GetPeriod (GetActivityType ());
	}
	
	private long GetConfigPreOpenTime()
	{
		if (ActivityManager.Instance == null) {
			MTDebug.LogError("ActivityManager.Instance is null when ActivityEntry GetConfigPreOpenTime");
			return long.MaxValue;
		}
		return ActivityManager.Instance.GetConfigPreOpenTime (GetActivityType ());
	}
	
	private long GetPreStartTime()
	{
		if (ActivityManager.Instance == null) {
			MTDebug.LogError("ActivityManager.Instance is null when ActivityEntry GetStartTime");
			return long.MaxValue;
		}
		return ActivityManager.Instance.GetPreStartTime (GetActivityType ());
	}
	
	private long GetConfigOpenTime()
	{
		if (ActivityManager.Instance == null) {
			MTDebug.LogError("ActivityManager.Instance is null when ActivityEntry GetConfigOpenTime");
			return long.MaxValue;
		}
		return ActivityManager.Instance.GetConfigOpenTime (GetActivityType ());
	}

	private long GetStartTime()
	{
		if (ActivityManager.Instance == null) {
			MTDebug.LogError("ActivityManager.Instance is null when ActivityEntry GetStartTime");
			return long.MaxValue;
		}
		return ActivityManager.Instance.GetStartTime (GetActivityType ());
	}

	private int GetConfigID()
	{
		if (ActivityManager.Instance == null) {
			MTDebug.LogError("ActivityManager.Instance is null when ActivityEntry GetID");
			return int.MaxValue;
		}
		return ActivityManager.Instance.GetConfigID (GetActivityType ());
	}
	
	/// <summary>
	/// Last countdown written to the label; it starts at -1, so any non-negative countdown differs
	/// on the first shown frame and gets written.
	/// </summary>
	private double _lastTimeLeft = -1;

	protected override void Update ()
	{
		base.Update ();

		if (state == State.Showing && GetTimeLabel() != null && GetUserModel() != null) {
			double currTimeLeft = GetUserModel().timeLeftForDisplay;
			// The label text is rebuilt only when the value changes; the int cast truncates, e.g.
			// 59.8 becomes 59.
			if (_lastTimeLeft != currTimeLeft) {
				GetTimeLabel().text = UserInfo.FormatUnlimitedTime ((int)currTimeLeft);
				_lastTimeLeft = currTimeLeft;
			}
		}
	}
}
