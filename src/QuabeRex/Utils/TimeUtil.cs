using System;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Unix timestamps (whole seconds since 1970-01-01 UTC) and day boundaries.
    /// </summary>
    public static class TimeUtil
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // The latest time handed out by GetUTCTimestamp(true).
        private static long _lastFixedTimestamp;

        /// <summary>
        /// Now, from the device clock. With fix, the result never runs back behind a time returned
        /// earlier with fix, so a device clock set back does not turn fixed times back.
        /// </summary>
        public static long GetUTCTimestamp(bool fix = false)
        {
            long now = GetUTCTimestamp(DateTime.UtcNow);
            if (fix)
            {
                if (now < _lastFixedTimestamp)
                {
                    now = _lastFixedTimestamp;
                }
                _lastFixedTimestamp = now;
            }
            return now;
        }

        public static long GetUTCTimestamp(DateTime time)
        {
            return (long)Math.Floor((time.ToUniversalTime() - _epoch).TotalSeconds);
        }

        /// <summary>
        /// A stored timestamp that lies in the future (the device clock was set back since it was
        /// stored) is brought back to now.
        /// </summary>
        public static long GetFixUTCTimestamp(long timestamp)
        {
            return Math.Min(timestamp, GetUTCTimestamp());
        }

        /// <summary>
        /// The UTC time of a timestamp.
        /// </summary>
        public static DateTime FromUTCTimestamp(long timestamp)
        {
            return _epoch.AddSeconds(timestamp);
        }

        /// <summary>
        /// Midnight at the start of the time's day, of the same kind.
        /// </summary>
        public static DateTime GetDayStart(DateTime time)
        {
            return time.Date;
        }

        /// <summary>
        /// True in the last second of the time's day (23:59:59).
        /// </summary>
        public static bool IsDayEnd(DateTime time)
        {
            return time.Hour == 23 && time.Minute == 59 && time.Second == 59;
        }
    }
}
