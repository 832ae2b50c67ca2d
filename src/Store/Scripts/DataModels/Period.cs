/*
 * Holds one availability window read from JSON: optional date and time-of-day strings plus a
 * weekday bitmask, and maps a DayOfWeek to its flag.
 */
using System;
using Newtonsoft.Json;

namespace TaltaTix.Store.Model
{
	public class Period
	{
		[JsonProperty("start_date")]
		public string StartDate { get; private set; }

		[JsonProperty("end_date")]
		public string EndDate { get; private set; }

		[JsonProperty("start_time")]
		public string StartTime { get; private set; }

		[JsonProperty("end_time")]
		public string EndTime { get; private set; }

		[JsonProperty("weekdays")]
		public WeekDay WeekDays { get; private set; }

		public static WeekDay ConvertToWeekDay(DayOfWeek dayOfWeek)
		{
			// DayOfWeek runs from Sunday as 0 to Saturday as 6, so Wednesday (3) becomes 1 << 3 =
			// 8.
			return (WeekDay)(1 << (int)dayOfWeek);
		}

		[Flags]
		public enum WeekDay
		{
			Any = 0,
			Sunday = 1,
			Monday = 2,
			Tuesday = 4,
			Wednesday = 8,
			Thursday = 16,
			Friday = 32,
			Saturday = 64
		}
	}
}
