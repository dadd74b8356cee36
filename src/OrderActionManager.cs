/*
 * Static registry holding at most one IOrderAction per IOrderActionType, keyed by the enum's int
 * value. RegisterAction replaces any action of the same type. UnRegisterAction removes only the
 * exact instance registered, so an old action cannot remove its replacement. ExecuteActions tries
 * types from None up to but excluding Max in ascending order. It stops at the first Execute
 * returning true, so enum order sets priority and at most one action runs per call.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderActionManager
{
    private static Dictionary<int, IOrderAction> _actions = new Dictionary<int, IOrderAction>();
    
    // 清空注册动作
    public static void ClearActions()
    {
        _actions.Clear();
    }

    // 获取注册的动作
    public static IOrderAction GetRegisterAction(IOrderActionType type)
    {
        int index = (int)type;
        if (_actions.ContainsKey(index))
        {
            return _actions[index];
        }
        return null;
    }

    // 查询是否有注册对应的类型
    public static bool HasRegister(IOrderAction action)
    {
        if (action == null)
        {
            return false;
        }
        // Reference comparison: another object of the same type does not count as registered.
        return GetRegisterAction(action.CurrOrderActionType()) == action;
    }

    // 注册动作 (已经存在对应type的操作，进行替换)
    public static void RegisterAction(IOrderAction action)
    {
        if (action == null)
        {
            return;
        }

        int index = (int)action.CurrOrderActionType();
        if (_actions.ContainsKey(index))
        {
            _actions[index] = action;
        }
        else
        {
            _actions.Add(index, action);
        }
    }

    // 反注册当前动作
    public static void UnRegisterAction(IOrderAction action)
    {
        if (HasRegister(action))
        {
            _actions.Remove((int) action.CurrOrderActionType());
        }
    }

    // 获取注册的动作
    public static IOrderAction GetRegisterAction(int type)
    {
        if (_actions.ContainsKey(type))
        {
            return _actions[type];
        }
        return null;
    }

    // 执行注册动作
    public static void ExecuteActions()
    {
        int minType = (int) IOrderActionType.None;
        int maxType = (int) IOrderActionType.Max;
        for (int i = minType; i < maxType; i++)
        {
            IOrderAction action = GetRegisterAction(i);
            if (action != null && action.Execute())
            {
                break;
            }
        }
    }
}
