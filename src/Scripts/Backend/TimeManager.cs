/*
 * Tracks server time by extrapolating the last server timestamp with Unity's unscaled clock. It
 * also converts between Unix millisecond timestamps, DateTime and fixed date and time strings.
 */
using System;
using System.Globalization;
using TaltaTix.Location;
using TaltaTix.Utilities;

namespace TaltaTix.Backend
{
    public class TimeManager
    {
        public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Example: UpdateServerTime(1000000) at unscaledTime 10.0, read at 12.5, gives 1002500 ms.
        /// Before any update both fields are 0, so this returns the unscaled time since startup in
        /// ms.
        /// </summary>
        public long ServerTime { get { return this.lastServerTimeMS + (long)((UnityEngine.Time.unscaledTime - this.localTimestampS) * 1000); } }
        public DateTime ServerDateTime { get { return ConvertTimestampToDateTime(this.ServerTime); } }
        public DateTime ServerDateTimeLocal { get { return ConvertTimestampToDateTime(this.ServerTime, Singleton<TALocationService>.Instance.LocationTimeZoneOffset); } }

        long lastServerTimeMS;
        float localTimestampS;

        public void UpdateServerTime(long serverTimeMS)
        {
            this.lastServerTimeMS = serverTimeMS;
            this.localTimestampS = UnityEngine.Time.unscaledTime;
        }

        public static DateTime ConvertTimestampToDateTime(long timestampMS)
        {
            return UnixEpoch.AddMilliseconds(timestampMS);
        }

        public static DateTime ConvertTimestampToDateTime(long timestampMS, TimeSpan timeZoneOffset)
        {
            DateTime dataTimeUTC = ConvertTimestampToDateTime(timestampMS);
            // The UTC ticks are relabelled as Local kind and shifted by the given offset, without
            // consulting the system time zone.
            DateTime dataTimeOffset = new DateTime(dataTimeUTC.Ticks, DateTimeKind.Local).Add(timeZoneOffset);

            return dataTimeOffset;
        }

        public static DateTime ConvertStringToDate(string dateString)
        {
            DateTime dateTime;
            DateTime.TryParseExact(dateString, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
            // A string not in yyyy-MM-dd form leaves DateTime.MinValue, so a failed parse returns
            // that date rather than an error.
            return dateTime.Date;
        }

        public static TimeSpan ConvertStringToTimeSpan(string timeString)
        {
            DateTime dateTime;
            // Example: "7:05" gives 07:05:00; input that cannot be parsed gives TimeSpan.Zero.
            DateTime.TryParseExact(timeString, "H:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
            return dateTime.TimeOfDay;
        }

        public static long ConvertDateTimeToTimestamp(DateTime dateTime)
        {
            return (long)(dateTime - UnixEpoch).TotalMilliseconds;
        }
    }
}
