using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The map task table (TaskConfig): tasks by id, with the tasks each one unlocks and the task
/// groups that groupPre chains together.
/// </summary>
public class TaskConfig
{
    private static TaskConfig _instance;
    public static TaskConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TaskConfig();
            }
            return _instance;
        }
    }

    public Dictionary<string, TaskItem> items = new Dictionary<string, TaskItem>();
    // Task id -> tasks whose active list holds it, in table order.
    private Dictionary<string, List<string>> _effectItems = new Dictionary<string, List<string>>();
    // Task id -> the task whose groupPre it is.
    private Dictionary<string, string> _groupNext = new Dictionary<string, string>();

    private TaskConfig()
    {
    }

    public void Init()
    {
        items = new Dictionary<string, TaskItem>();
        _effectItems = new Dictionary<string, List<string>>();
        _groupNext = new Dictionary<string, string>();
        string confName = MapTaskConfEnumsFileEnum.TaskConfig.ToString();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(confName);
        if (rows == null)
        {
            MTDebug.LogError("TaskConfig::Init: Config is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            TaskItem item = new TaskItem(row.Key, row.Value);
            items.Add(item.id, item);
            for (int i = 0; i < item.activeTaskArr.Count; i++)
            {
                List<string> effects;
                if (!_effectItems.TryGetValue(item.activeTaskArr[i], out effects))
                {
                    effects = new List<string>();
                    _effectItems.Add(item.activeTaskArr[i], effects);
                }
                effects.Add(item.id);
            }
            if (!string.IsNullOrEmpty(item.groupPre))
            {
                _groupNext[item.groupPre] = item.id;
            }
        }
    }

    /// <summary>
    /// Null when the table has no such task.
    /// </summary>
    public TaskItem GetItem(string id)
    {
        TaskItem item;
        if (id != null && items.TryGetValue(id, out item))
        {
            return item;
        }
        return null;
    }

    /// <summary>
    /// The tasks that finishing this one can make active; null when there are none.
    /// </summary>
    public List<string> GetEffectItems(string id)
    {
        List<string> effects;
        if (id != null && _effectItems.TryGetValue(id, out effects))
        {
            return effects;
        }
        return null;
    }

    public bool IsInGroup(string id)
    {
        TaskItem item = GetItem(id);
        return item != null && (!string.IsNullOrEmpty(item.groupPre) || _groupNext.ContainsKey(id));
    }

    public bool IsGroupFirst(string id)
    {
        TaskItem item = GetItem(id);
        return item != null && string.IsNullOrEmpty(item.groupPre) && _groupNext.ContainsKey(id);
    }

    public bool IsGroupLast(string id)
    {
        TaskItem item = GetItem(id);
        return item != null && !string.IsNullOrEmpty(item.groupPre) && !_groupNext.ContainsKey(id);
    }

    /// <summary>
    /// Logs each character or fun fact that a task unlocks but the character table does not hold;
    /// changes no data.
    /// </summary>
    public void CheckCharacterConfig()
    {
        CharacterInfoConfig characterConfig = CharacterInfoConfig.Current;
        foreach (TaskItem item in items.Values)
        {
            foreach (string charactor in item.UnLockCharactors)
            {
                if (!string.IsNullOrEmpty(charactor) && !characterConfig.characterInfos.ContainsKey(charactor))
                {
                    MTDebug.LogError("任务解锁人物配置错误(找不到人物)：" + item.id + " " + charactor);
                }
            }
            foreach (string funFact in item.UnlockFunFacts)
            {
                if (!string.IsNullOrEmpty(funFact) && !characterConfig.funfacts.ContainsKey(funFact))
                {
                    MTDebug.LogError("任务解锁趣事配置错误(找不到趣事)：" + item.id + " " + funFact);
                }
            }
        }
    }
}
