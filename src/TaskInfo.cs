using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The player's progress on one map task. Finishing a task opens the tasks that wait for it
/// (TaskConfig.GetEffectItems) once all their required tasks (activeTaskArr) are finished, and
/// unlocks its characters and fun facts.
/// </summary>
public class TaskInfo
{
    public const string NewTaskEvent = "TaskInfo.NewTaskEvent";         // <string> task id, a task reached the task row
    public const string FinishTaskEvent = "TaskInfo.FinishTaskEvent";   // <string> task id

    private UserModel _user;
    private string _id;
    private TaskStatus _status = TaskStatus.Lock;

    /// <summary>
    /// UTC seconds when building started; the build ends buildTime seconds later.
    /// </summary>
    public long SBuildTime;

    public TaskInfo(UserModel user, string id)
    {
        _user = user;
        _id = id;
    }

    public string Id
    {
        get { return _id; }
    }

    public TaskStatus Status
    {
        get { return _status; }
    }

    /// <summary>
    /// Moves the task to status; with notify the current user's game hears of it (task events, the
    /// last finished task for the task row).
    /// </summary>
    public void SetStatus(TaskStatus status, bool notify)
    {
        if (_status == status)
        {
            return;
        }
        TaskStatus old = _status;
        // The task's place in the task row before it leaves it, where the row shows it finishing.
        int rowIndex = status == TaskStatus.Finish ? _user.GetTasks(TaskStatus.Active, TaskStatus.Build).IndexOf(_id) : -1;
        _status = status;
        if (old == TaskStatus.Lock)
        {
            _user.OnTaskReached(_id);
        }
        if (status == TaskStatus.Build)
        {
            SBuildTime = TimeUtil.GetUTCTimestamp(true);
        }

        bool tell = notify && _user.CurrUser;
        List<string> opened = new List<string>();
        if (status == TaskStatus.Finish)
        {
            TaskItem item = TaskConfig.Current.GetItem(_id);
            if (item != null)
            {
                if (_user.CurrUser)
                {
                    CharacterInfoUserModel characters = _user.GetDataModel<CharacterInfoUserModel>();
                    characters.UnlockCharactors(item.UnLockCharactors);
                    characters.UnlockFunFacts(item.UnlockFunFacts);
                }
                List<string> effects = TaskConfig.Current.GetEffectItems(_id);
                if (effects != null)
                {
                    for (int i = 0; i < effects.Count; i++)
                    {
                        TaskInfo next = _user.GetTaskInfo(effects[i]);
                        if (next.Status == TaskStatus.Lock && _user.IsAllFinished(TaskConfig.Current.GetItem(next.Id)))
                        {
                            next.SetStatus(TaskStatus.Active, false);
                            opened.Add(next.Id);
                        }
                    }
                }
            }
            if (tell)
            {
                // Set after the next tasks are open, since it collects them as the newly unlocked.
                _user.taskLastAndNewState.LastCompleteTask = _id;
                _user.taskLastAndNewState.LastCompleteTaskUiIndex = rowIndex;
                // The first finished task asks the player, once, to rate the game.
                if (!_user.RateStatus.TriggerOnAnyTaskFinished)
                {
                    _user.RateStatus.TriggerOnAnyTaskFinished = true;
                    _user.RateStatus.NeedPopUpBox = true;
                }
            }
        }

        _user.OnTaskChanged(this);
        if (!tell)
        {
            return;
        }
        if (status == TaskStatus.Finish)
        {
            EventManager.ExecuteEvent<string>(FinishTaskEvent, _id);
        }
        else if (status == TaskStatus.Active)
        {
            EventManager.ExecuteEvent<string>(NewTaskEvent, _id);
        }
        for (int i = 0; i < opened.Count; i++)
        {
            EventManager.ExecuteEvent<string>(NewTaskEvent, opened[i]);
        }
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("id", _id);
        json.Set("status", (int)_status);
        json.Set("sBuildTime", SBuildTime);
        return json;
    }

    /// <summary>
    /// Loads the saved state without events.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject json)
    {
        TaskStatus status = (TaskStatus)json.GetInt("status", (int)TaskStatus.Lock);
        if (_status == TaskStatus.Lock && status != TaskStatus.Lock)
        {
            _user.OnTaskReached(_id);
        }
        _status = status;
        SBuildTime = json.GetLong("sBuildTime", 0);
    }
}
