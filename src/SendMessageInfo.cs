/*
 * Carries the parameters for opening the friend message box: the panel type to return to, its
 * data, the action, an item type and an optional exit callback.
 */
using System;
using UnityEngine;

public class SendMessageInfo
{
    public delegate bool OnExitEvent(object parameter);
    public OnExitEvent exitEvent;
    public Type backType;
    public object data;
    public FriendActionType actionType;
    public string type;
    public SendMessageInfo(Type backType_,object data_,FriendActionType actionType_,string type_ ,OnExitEvent eEvent)
    {
        backType = backType_;
        data = data_;
        actionType = actionType_;
        type = type_;
        exitEvent = eEvent;
    }
}
