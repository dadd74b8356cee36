/*
 * Shows a popup listing the unlock conditions of an activity that is still in its pre-start
 * period, with a checkmark on each condition already met. CreateAndShow packs the activity type
 * into the animation info, and OnShowEffectStart reads it back. It closes at once if the
 * controller, the config or the period does not qualify, or if no condition is set. Otherwise it
 * counts the time, level and task conditions, picks the container built for that count and fills
 * its rows. It then listens for activity start and close events, and ClosePanel removes those
 * listeners before hiding.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

public class ActivityPreOpenPopupDefault : PopupPanel
{
	#region 界面属性
	public GameObject oneConditionContainer;
	public GameObject[] oneConditionCheckmarks;
	public Text[] oneConditionTexts;
	public GameObject twoConditionContainer;
	public GameObject[] twoConditionCheckmarks;
	public Text[] twoConditionTexts;
	public GameObject threeConditionContainer;
	public GameObject[] threeConditionCheckmarks;
	public Text[] threeConditionTexts;
	#endregion
	
	#region 数据属性
	/// <summary>
	/// The Has flags record whether the config defines each condition; the Passed flags default to
	/// true, so a condition that is not set never reads as failed.
	/// </summary>
	private bool _hasTimeCondition = false;
	private bool _hasLevelCondition = false;
	private bool _hasTaskCondition = false;
	private bool _isTimeConditionPassed = true;
	private bool _isLevelConditionPassed = true;
	private bool _isTaskConditionPassed = true;
	private int _conditionCount = 0;
	private ActivityType _activityType;
	#endregion
	
	#region Open
	// 创建弹窗数据
	public static PopupPanelAnimInfo CreateAnimInfo(ActivityType activityType)
	{
		// The activity type travels as an int in data; OnShowEffectStart casts it back, and
		// ClosePanel rebuilds the same info from _activityType to hide the panel.
		return new PopupPanelAnimInfo()
		{
			popupPanelType = typeof(ActivityPreOpenPopupDefault),
			trackV1 = PopupPanelType.ActivityPreOpenUIDefault,
			url = "Popup/PreOpenEventPop",
			data = (int)activityType,
		};
	}
	
	// 创建并显示弹窗
	public static void CreateAndShow(ActivityType activityType)
	{
		// With no popup manager the call silently does nothing.
		if (PopupPanelManager.Current != null)
		{
			PopupPanelManager.Current.ShowBox(CreateAnimInfo(activityType));
		}
	}
	#endregion
	
	#region 动画效果
	// 弹窗开始显示
	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		
		// 初始化数据
		_activityType = (ActivityType)_popupPanelAnimInfo.data;
		// Each early ClosePanel return below happens before the event handlers are registered at
		// the end of this method.
		var activityController = Singleton<ActivityManager>.Instance.GetController(_activityType, false);
		if (activityController == null)
		{
			ClosePanel();
			return;
		}
		
		var activityConfig = activityController.GetConfig();
		if (activityConfig == null)
		{
			ClosePanel();
			return;
		}
		
		if (activityController.GetPeriod() != ActivityPeriod.PreStarted)
		{
			ClosePanel();
			return;
		}
		
		// 初始化条件数量
		if (activityConfig.OpenTime > 0)
		{
			// Only a positive OpenTime counts as a time condition; zero or a negative value means
			// there is none.
			_conditionCount++;
			_hasTimeCondition = true;
			_isTimeConditionPassed = activityController.GetIsTimeConditionPassed(activityConfig.OpenTime);
		}
		
		if (activityConfig.Level > 0)
		{
			_conditionCount++;
			_hasLevelCondition = true;
			_isLevelConditionPassed = activityController.GetIsLevelConditionPassed(activityConfig.Level);
		}
		
		if (activityConfig.Tasks != null && activityConfig.Tasks.Length > 0)
		{
			_conditionCount++;
			_hasTaskCondition = true;
			_isTaskConditionPassed = activityController.GetIsTaskConditionPassed(activityConfig.Tasks);
		}
		
		// 没有条件直接关闭
		if (_conditionCount == 0)
		{
			ClosePanel();
			return;
		}
		
		// 根据条件设置界面
		GameObject[] conditionCheckmarks = null;
		Text[] conditionTexts = null;
		// The count is at most three because there are three flags, so one of these cases always
		// matches; for example, a level plus tasks gives 2 and the two-row container.
		switch (_conditionCount)
		{
			case 1:
				oneConditionContainer.SetActive(true);
				conditionCheckmarks = oneConditionCheckmarks;
				conditionTexts = oneConditionTexts;
				break;
			case 2:
				twoConditionContainer.SetActive(true);
				conditionCheckmarks = twoConditionCheckmarks;
				conditionTexts = twoConditionTexts;
				break;
			case 3:
				threeConditionContainer.SetActive(true);
				conditionCheckmarks = threeConditionCheckmarks;
				conditionTexts = threeConditionTexts;
				break;
		}
		
		if (conditionCheckmarks != null && conditionTexts != null)
		{
			// Rows are filled in the fixed order level, task, time, whatever the order they were
			// counted in; for example, time plus tasks puts tasks in row 0 and time in row 1.
			int conditionIndex = 0;
			// 设置等级
			if (_hasLevelCondition)
			{
				conditionTexts[conditionIndex].text = LangConfig.Current.GetLangByKey("PreOpenEvent_Pop_ContentLevel", activityConfig.Level);
				conditionCheckmarks[conditionIndex].SetActive(_isLevelConditionPassed);
				conditionIndex++;
			}
			
			// 设置任务
			if (conditionIndex < _conditionCount && _hasTaskCondition)
			{
				var taskArray = new string[activityConfig.Tasks.Length];
				for (int i = 0; i < taskArray.Length; i++)
				{
					// Each task id is turned into a localized name through the key "task.name." +
					// id, and the names are joined with commas.
					taskArray[i] = LangConfig.Current.GetLangByKey("task.name." + activityConfig.Tasks[i]);
				}
				conditionTexts[conditionIndex].text = LangConfig.Current.GetLangByKey("PreOpenEvent_Pop_ContentTask", string.Join(",", taskArray));
				conditionCheckmarks[conditionIndex].SetActive(_isTaskConditionPassed);
				conditionIndex++;
			}
			
			if (conditionIndex < _conditionCount && _hasTimeCondition)
			{
				// OpenTime is read as a UTC timestamp and shown in local time; day, month, hour
				// and minute are padded to two digits and passed in the order day, month, year,
				// hour, minute.
				var openTime = TimeUtil.FromUTCTimestamp(activityConfig.OpenTime).ToLocalTime();
				conditionTexts[conditionIndex].text = LangConfig.Current.GetLangByKey("PreOpenEvent_Pop_ContentTime", String.Format("{0:D2}", openTime.Day), String.Format("{0:D2}", openTime.Month), openTime.Year, String.Format("{0:D2}", openTime.Hour), String.Format("{0:D2}", openTime.Minute));
				conditionCheckmarks[conditionIndex].SetActive(_isTimeConditionPassed);
				conditionIndex++;
			}
		}
		
		// Both handlers ignore their argument, so the start or close of any activity closes this
		// popup.
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnActivityStarted);
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
	}
	
	private void OnActivityStarted(ActivityType activityType)
	{
		ClosePanel();
	}
	
	private void OnActivityClosed(ActivityType activityType)
	{
		ClosePanel();
	}
	#endregion
	
	#region Close
	// 关闭弹窗
	public void ClosePanel()
	{
		// The IsHiding guard turns repeat calls into no-ops, so a close from an event or ESC
		// during the hide does not hide or unregister twice.
		if (!IsHiding())
		{
			EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START", OnActivityStarted);
			EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
			HidePopupPanel(CreateAnimInfo(_activityType));
		}
	}
	
	#region ESC键关闭
	// 是否可以通过ESC键关闭弹窗
	public override bool CanEscape()
	{
		// When the base allows escape, closing goes through ClosePanel so the event handlers are
		// also removed.
		if (!base.CanEscape())
		{
			return false;
		}
		
		ClosePanel();
		return true;
	}
	#endregion
	#endregion
}
