/*
 * Records the last task the user completed, the card position it had in the task row, and the
 * tasks its completion unlocked, so the map can replay the completion. Setting LastCompleteTask to
 * a non-empty key rebuilds the unlocked list from the config's effect items whose status is Active
 * or Build. Serialization stores only the completed key, its UI index and lastCompleteTaskNotNull.
 * On load the setter rebuilds the unlocked list, and an empty or unknown key resets everything.
 */
using QuabeRex.Utils;
using System.Collections.Generic;

public class TaskLastAndNewState
{
	private UserModel user;

	public string lastCompleteTaskNotNull = string.Empty;

	private string _lastCompleteTask = string.Empty;

	/// <summary>
	/// -1 means no recorded position; MapUITask only animates a completion when this is 0 or more.
	/// </summary>
	private int _lastCompleteTaskUiIndex = -1;

	private List<string> _newUnLockedTask = new List<string>();

	public TaskLastAndNewState(UserModel user)
	{
		this.user = user;
	}

	public void ClearTaskLastAndNewState()
	{
		// The index and key are cleared, but lastCompleteTaskNotNull is kept. Setting an empty key
		// skips the rebuild, so the list is cleared explicitly.
		LastCompleteTaskUiIndex = -1;
		LastCompleteTask = string.Empty;
		_newUnLockedTask.Clear();
	}

	public TaskLastAndNewState Copy()
	{
		// Fields are set directly so the setter does not rebuild the list, and the list is copied
		// so clearing this instance leaves the copy intact. lastCompleteTaskNotNull is not carried
		// over.
		return new TaskLastAndNewState(user)
		{
			_lastCompleteTask = LastCompleteTask,
			_newUnLockedTask = new List<string>(_newUnLockedTask),
			_lastCompleteTaskUiIndex = LastCompleteTaskUiIndex
		};
	}

	public int LastCompleteTaskUiIndex
	{
		get
		{
			return _lastCompleteTaskUiIndex;
		}
		set
		{
			_lastCompleteTaskUiIndex = value;
		}
	}

	public string LastCompleteTask
	{
		get
		{
			return _lastCompleteTask;
		}
		set
		{
			_lastCompleteTask = value;
			// A null or empty key leaves the previous unlocked list as it was.
			if (!string.IsNullOrEmpty(_lastCompleteTask))
			{
				_newUnLockedTask.Clear();
				List<string> effectItems = TaskConfig.Current.GetEffectItems(_lastCompleteTask);
				if (effectItems != null)
				{
					for (int i = 0; i < effectItems.Count; i++)
					{
						TaskInfo taskInfo = user.GetTaskInfo(effectItems[i]);
						if (taskInfo.Status == TaskStatus.Active || taskInfo.Status == TaskStatus.Build)
						{
							AddNewUnlockedTask(effectItems[i]);
						}
					}
				}
			}
		}
	}

	public List<string> NewUnlockedTask
	{
		get
		{
			return _newUnLockedTask;
		}
	}

	/// <summary>
	/// True when any unlocked task is standalone or first in its group; these are the cases that
	/// get a new card in MapUITask.
	/// </summary>
	public bool WillHasAnimation()
	{
		foreach (string item in _newUnLockedTask)
		{
			if (item != null)
			{
				if (!TaskConfig.Current.IsInGroup(item))
				{
					return true;
				}
				if (TaskConfig.Current.IsGroupFirst(item))
				{
					return true;
				}
			}
		}
		return false;
	}

	public void AddNewUnlockedTask(string taskKey)
	{
		_newUnLockedTask.Add(taskKey);
	}

	public void DeserializeFromJson(MTJSONObject curJson, UserDataDeserializeType type)
	{
		if (type == UserDataDeserializeType.ServerOverride)
		{
			// A server override discards the local record completely.
			Reset();
			return;
		}
		if (curJson == null)
		{
			return;
		}
		LastCompleteTask = curJson.GetString("lastCompleteTask", _lastCompleteTask);
		LastCompleteTaskUiIndex = curJson.GetInt("lastCompleteTaskUiIndex", _lastCompleteTaskUiIndex);
		lastCompleteTaskNotNull = curJson.GetString("lastCompleteTaskNotNull", lastCompleteTaskNotNull);
		// An empty stored value falls back to the loaded completed task.
		if (string.IsNullOrEmpty(lastCompleteTaskNotNull))
		{
			lastCompleteTaskNotNull = LastCompleteTask;
		}
		if (string.IsNullOrEmpty(_lastCompleteTask))
		{
			Reset();
			return;
		}
		TaskItem taskItem = TaskConfig.Current.GetItem(_lastCompleteTask);
		if (taskItem == null)
		{
			Reset();
			return;
		}
		// Any unlocked key the config does not know resets the whole record.
		foreach (string item in _newUnLockedTask)
		{
			taskItem = TaskConfig.Current.GetItem(item);
			if (taskItem == null)
			{
				Reset();
				return;
			}
		}
	}

	public MTJSONObject SerializeToJson()
	{
		MTJSONObject json = MTJSONObject.CreateDict();
		json.Set("lastCompleteTask", _lastCompleteTask, true);
		json.Set("lastCompleteTaskUiIndex", _lastCompleteTaskUiIndex, true);
		json.Set("lastCompleteTaskNotNull", lastCompleteTaskNotNull, true);
		return json;
	}

	public void Reset()
	{
		_lastCompleteTask = string.Empty;
		lastCompleteTaskNotNull = string.Empty;
		_lastCompleteTaskUiIndex = -1;
		_newUnLockedTask.Clear();
	}
}
