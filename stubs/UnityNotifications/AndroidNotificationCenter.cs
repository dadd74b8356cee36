// Stand-in for Unity Mobile Notifications (Unity.Notifications.Android): local notifications on
// Android. Nothing reaches a device: channels are registered and notifications scheduled in
// lists (RegisteredChannels, ScheduledNotifications) that tests can read. A notification sent
// again with the id of a scheduled one replaces it; one sent to an unregistered channel is dropped.
using System;
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public enum Importance
    {
        None = 0,
        Low = 2,
        Default = 3,
        High = 4,
    }

    public struct AndroidNotificationChannel
    {
        public AndroidNotificationChannel(string id, string name, string description, Importance importance)
        {
            Id = id;
            Name = name;
            Description = description;
            Importance = importance;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Importance Importance { get; set; }
    }

    public struct AndroidNotification
    {
        public AndroidNotification(string title, string text, DateTime fireTime)
        {
            Title = title;
            Text = text;
            FireTime = fireTime;
        }

        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
    }

    /// <summary>A notification as it was scheduled.</summary>
    public struct ScheduledAndroidNotification
    {
        public int Id;
        public string ChannelId;
        public AndroidNotification Notification;
    }

    public static class AndroidNotificationCenter
    {
        public static readonly List<AndroidNotificationChannel> RegisteredChannels = new List<AndroidNotificationChannel>();
        public static readonly List<ScheduledAndroidNotification> ScheduledNotifications = new List<ScheduledAndroidNotification>();

        private static int s_NextId = 1;

        static AndroidNotificationCenter()
        {
            UnityEngine.EngineHost.Initializing += Reset;
        }

        // A new engine session starts with nothing registered or scheduled.
        private static void Reset()
        {
            RegisteredChannels.Clear();
            ScheduledNotifications.Clear();
            s_NextId = 1;
        }

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            if (string.IsNullOrEmpty(channel.Id))
            {
                throw new Exception("Cannot register notification channel, the channel ID is not specified.");
            }
            RegisteredChannels.RemoveAll(c => c.Id == channel.Id);
            RegisteredChannels.Add(channel);
        }

        /// <returns>The id given to the notification.</returns>
        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            int id = s_NextId;
            SendNotificationWithExplicitID(notification, channelId, id);
            return id;
        }

        public static void SendNotificationWithExplicitID(AndroidNotification notification, string channelId, int id)
        {
            if (!RegisteredChannels.Exists(c => c.Id == channelId))
            {
                UnityEngine.Debug.LogError("Cannot send the notification: no channel with the id " + channelId + " is registered.");
                return;
            }
            ScheduledNotifications.RemoveAll(n => n.Id == id);
            ScheduledNotifications.Add(new ScheduledAndroidNotification { Id = id, ChannelId = channelId, Notification = notification });
            s_NextId = Math.Max(s_NextId, id + 1);
        }
    }
}
