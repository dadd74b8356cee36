using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// Shows the task update box when an updated task table has opened new tasks after the player's
/// last finished task. The follow-up tasks known for that task are kept per device; tasks that
/// appear among its follow-ups later, already open, came with the update.
/// </summary>
public class OrderActionTaskUpdateShow : IOrderAction
{
    private const string DATA_KEY_TASK = "OrderActionTaskUpdateShow.Task";
    private const string DATA_KEY_EFFECT_ITEMS = "OrderActionTaskUpdateShow.EffectItems";

    public OrderActionTaskUpdateShow()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.TaskUpdateShow;
    }

    public bool Execute()
    {
        if (!Singleton<GameManager>.Instance.IsActiveMainMapScene() || PopupPanelManager.Current == null)
        {
            return false;
        }
        UserModel user = Singleton<GameManager>.Instance.User;
        string lastTask = user.taskLastAndNewState.lastCompleteTaskNotNull;
        if (string.IsNullOrEmpty(lastTask))
        {
            return false;
        }
        List<string> effectItems = TaskConfig.Current.GetEffectItems(lastTask);
        string effectItemsValue = effectItems == null ? string.Empty : string.Join(",", effectItems.ToArray());
        string knownTask = PlayerPrefs.GetString(DATA_KEY_TASK, string.Empty);
        string knownItemsValue = PlayerPrefs.GetString(DATA_KEY_EFFECT_ITEMS, string.Empty);
        if (knownTask == lastTask && knownItemsValue == effectItemsValue)
        {
            return false;
        }
        PlayerPrefs.SetString(DATA_KEY_TASK, lastTask);
        PlayerPrefs.SetString(DATA_KEY_EFFECT_ITEMS, effectItemsValue);
        PlayerPrefs.Save();
        // A newly finished task only records its follow-ups.
        if (knownTask != lastTask || effectItems == null)
        {
            return false;
        }

        List<string> knownItems = new List<string>(knownItemsValue.Split(','));
        for (int i = 0; i < effectItems.Count; i++)
        {
            if (knownItems.Contains(effectItems[i]))
            {
                continue;
            }
            TaskStatus status = user.GetTaskInfo(effectItems[i]).Status;
            if (status == TaskStatus.Active || status == TaskStatus.Build)
            {
                PopupPanelManager.Current.ShowTaskUpdateUI();
                return true;
            }
        }
        return false;
    }
}
