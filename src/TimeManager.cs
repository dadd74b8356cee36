using System;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Server time and connectivity. Once inited it asks the game server for its time every half
/// minute: the answer keeps the offset between server and device clock, and whether it came (and
/// the device has a network) is the game's connectivity, announced through NetworkStatus when it
/// changes. Also holds the day-crossing checks the activities use.
/// </summary>
public class TimeManager : QuabeRex.Singleton<TimeManager>
{
    /// <summary>
    /// Local hour at which a new day starts for the day counters.
    /// </summary>
    public const int HourOfCossDay = 0;

    private const float CHECK_INTERVAL = 30f;
    private const long SECONDS_PER_DAY = 24 * 3600;

    private bool _inited = false;
    private bool _requesting = false;
    private bool _serverAnswered = true;
    private bool _isConnectActive = true;
    private long _serverTimeOffset = 0;
    private float _nextCheckTime = 0f;

    public bool IsConnectActive
    {
        get { return _isConnectActive; }
    }

    /// <summary>
    /// Seconds since the epoch on the server's clock (the device clock until the server answered).
    /// </summary>
    public long ServerTime
    {
        get { return TimeUtil.GetUTCTimestamp() + _serverTimeOffset; }
    }

    public void Init()
    {
        _inited = true;
        _nextCheckTime = 0f;
    }

    private void Update()
    {
        if (!_inited || Time.realtimeSinceStartup < _nextCheckTime)
        {
            return;
        }
        _nextCheckTime = Time.realtimeSinceStartup + CHECK_INTERVAL;
        QuabeRex.Singleton<NetworkStatus>.Instance.UpdateConnectType();
        UpdateConnectActive();
        RequestServerTime();
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            _nextCheckTime = 0f;
        }
    }

    private void RequestServerTime()
    {
        if (_requesting || GameServerHelper.Instance == null)
        {
            return;
        }
        _requesting = true;
        GameServerHelper.Instance.GetRealTime((WWW www) =>
        {
            _requesting = false;
            long serverSeconds = 0;
            _serverAnswered = string.IsNullOrEmpty(www.error) && long.TryParse(www.text, out serverSeconds);
            if (_serverAnswered)
            {
                _serverTimeOffset = serverSeconds - TimeUtil.GetUTCTimestamp();
            }
            UpdateConnectActive();
        });
    }

    private void UpdateConnectActive()
    {
        bool active = Application.internetReachability != NetworkReachability.NotReachable && _serverAnswered;
        if (active != _isConnectActive)
        {
            _isConnectActive = active;
            EventManager.ExecuteEvent(NetworkStatus.ConnectivityChange);
        }
    }

    #region Day crossing
    /// <summary>
    /// Index of the day holding the timestamp (seconds), days starting at hour o'clock, in the
    /// device's time zone or in UTC.
    /// </summary>
    private static long DayIndex(long timestamp, int hour, bool localTimeZone)
    {
        long seconds = timestamp - hour * 3600L;
        if (localTimeZone)
        {
            seconds += (long)TimeZoneInfo.Local.GetUtcOffset(DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime).TotalSeconds;
        }
        return (long)Math.Floor(seconds / (double)SECONDS_PER_DAY);
    }

    /// <summary>
    /// Whether the two timestamps fall on different days (of the device's time zone, or of UTC).
    /// </summary>
    public static bool IsCrossDay(long time1, long time2, bool localTimeZone = true)
    {
        return DayIndex(time1, HourOfCossDay, localTimeZone) != DayIndex(time2, HourOfCossDay, localTimeZone);
    }

    /// <summary>
    /// Whether the two timestamps fall on different days when days start at hour o'clock.
    /// </summary>
    public static bool IsCrossDay(long time1, long time2, int hour)
    {
        int crossDayCount;
        return IsCrossDay(time1, time2, hour, out crossDayCount);
    }

    /// <summary>
    /// As above; crossDayCount is the number of day starts from time2 to time1.
    /// </summary>
    public static bool IsCrossDay(long time1, long time2, int hour, out int crossDayCount)
    {
        crossDayCount = (int)(DayIndex(time1, hour, true) - DayIndex(time2, hour, true));
        return crossDayCount != 0;
    }

    /// <summary>
    /// Whether the timestamp is on another day than now by the device clock.
    /// </summary>
    public static bool IsCrossDayLocal(long time, bool localTimeZone = true)
    {
        return IsCrossDay(TimeUtil.GetUTCTimestamp(), time, localTimeZone);
    }

    /// <summary>
    /// Whether the timestamp is on another day than now by the server clock.
    /// </summary>
    public static bool IsCrossDayServer(long time)
    {
        return IsCrossDay(Instance.ServerTime, time, true);
    }
    #endregion
}
