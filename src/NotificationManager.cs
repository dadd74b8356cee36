using System;
using UnityEngine;
using Unity.Notifications.Android;

/// <summary>
/// Local notifications through the Android notification center: the game's channel is registered
/// once the player agrees, and messages are scheduled to show after a delay. While notifications
/// are not allowed, a message to schedule first asks the player to allow them.
/// </summary>
public class NotificationManager : QuabeRex.Singleton<NotificationManager>
{
    private const string CHANNEL_ID = "game_notification";
    private const string REGISTERED_KEY = "NotificationManager.Registered";

    private bool _registered = false;

    private bool IsRegistered
    {
        get { return _registered || PlayerPrefs.GetInt(REGISTERED_KEY, 0) == 1; }
    }

    /// <summary>
    /// Registers the game's notification channel (once).
    /// </summary>
    public void TryRegisterLocalNotification()
    {
        if (_registered)
        {
            return;
        }
        AndroidNotificationChannel channel = new AndroidNotificationChannel(CHANNEL_ID, GameConfig.APP_NAME, GameConfig.APP_NAME, Importance.Default);
        AndroidNotificationCenter.RegisterNotificationChannel(channel);
        _registered = true;
        PlayerPrefs.SetInt(REGISTERED_KEY, 1);
    }

    /// <summary>
    /// Shows message after delaySeconds; an id of -1 lets the notification center pick one.
    /// </summary>
    public void ScheduleLocalNotification(int id, string message, int delaySeconds)
    {
        if (!IsRegistered)
        {
            if (PopupPanelManager.Current != null)
            {
                Action schedule = () => ScheduleLocalNotification(id, message, delaySeconds);
                PopupPanelManager.Current.ShowNotiPromptBox(new NoticeBoxInfo(OnNotiPromptExit, schedule));
            }
            return;
        }
        TryRegisterLocalNotification();
        AndroidNotification notification = new AndroidNotification(GameConfig.APP_NAME, message, DateTime.Now.AddSeconds(delaySeconds));
        if (id < 0)
        {
            AndroidNotificationCenter.SendNotification(notification, CHANNEL_ID);
        }
        else
        {
            AndroidNotificationCenter.SendNotificationWithExplicitID(notification, CHANNEL_ID, id);
        }
    }

    /// <summary>
    /// The prompt is closed: the waiting message is scheduled if the player allowed notifications.
    /// </summary>
    private bool OnNotiPromptExit(object schedule)
    {
        if (IsRegistered)
        {
            ((Action)schedule)();
        }
        return false;
    }

    public void TestNotification(int delaySeconds)
    {
        TryRegisterLocalNotification();
        ScheduleLocalNotification(-1, "Test notification", delaySeconds);
    }
}
