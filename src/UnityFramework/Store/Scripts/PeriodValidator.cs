/*
 * Tests product availability periods against the store's current date and time and works out the
 * concrete date-time range a period next covers. Date and time strings are converted through
 * Backend.TimeManager, and weekday masks use Period.WeekDay flags. IsPeriodsValid and
 * GetValidPeriods check the present moment against each period, while
 * GetCombinedNearestDateTimeRange takes the period range containing now, or else the
 * earliest-starting one, and merges in other periods' ranges that cover its start or end. The
 * constructor requests a location when geo data is missing, since IsPeriodsValid rejects any
 * non-empty list until it is available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TaltaTix.Location;
using TaltaTix.Store.Model;
using TaltaTix.Utilities;

namespace TaltaTix.Store
{
	public class PeriodValidator
	{
		private const int daysInWeek = 7;

		public PeriodValidator()
		{
			if (!TALocationService.Instance.IsGeoDataAvailable)
			{
				TALocationService.Instance.GetLocation(null);
			}
		}

		public bool IsPeriodsValid(IEnumerable<Period> periods)
		{
			// No periods means no restriction, so the result is true.
			if (periods == null || periods.Count() == 0)
			{
				return true;
			}

			if (!TALocationService.Instance.IsGeoDataAvailable)
			{
				return false;
			}

			// Periods combine as alternatives: one valid period is enough.
			foreach (var period in periods)
			{
				if (IsPeriodValid(period))
				{
					return true;
				}
			}

			return false;
		}

		public List<Period> GetValidPeriods(IEnumerable<Period> periods)
		{
			// Unlike IsPeriodsValid, this does not require geo data.
			if (periods == null)
			{
				return null;
			}

			var retVal = new List<Period>(periods.Count());
			foreach (var period in periods)
			{
				if (IsPeriodValid(period))
				{
					retVal.Add(period);
				}
			}
			return retVal;
		}

		public DateTimeRange GetCombinedNearestDateTimeRange(IEnumerable<Period> inputPeriods)
		{
			if (inputPeriods == null || inputPeriods.Count() == 0)
			{
				return DateTimeRange.Any;
			}

			var periodList = inputPeriods.ToList();
			var currentDateTime = TAStoreService.Instance.GetStoreDateTime();

			DateTimeRange earlistDateTimeRange = null;
			var earlistTimeRangeIndex = -1;
			for (int i = 0; i < periodList.Count; ++i)
			{
				var dateTimeRange = this.GetNearestDateTimeRange(periodList[i]);
				if (dateTimeRange == null)
				{
					continue;
				}

				var isInclude = dateTimeRange.Contains(currentDateTime);

				// A range containing now wins and ends the search; otherwise the earlier-starting
				// range is kept. Example: ranges starting tomorrow and in three days, neither
				// current, leave tomorrow's.
				if (isInclude ||
					(earlistDateTimeRange == null ||
					dateTimeRange.StartDateTime < earlistDateTimeRange.StartDateTime))
				{
					earlistDateTimeRange = dateTimeRange;
					earlistTimeRangeIndex = i;
				}

				if (isInclude)
				{
					break;
				}
			}

			if (earlistDateTimeRange != null)
			{
				periodList.RemoveAt(earlistTimeRangeIndex);
				for (int i = 0; i < periodList.Count; ++i)
				{
					var period = periodList[i];
					bool modified = false;

					// A remaining period's range nearest to the current start or end is merged
					// when it covers that boundary, widening the range on that side.
					var startPeriod = this.GetNearestDateTimeRange(period, earlistDateTimeRange.StartDateTime);
					if (startPeriod != null && startPeriod.Contains(earlistDateTimeRange.StartDateTime))
					{
						earlistDateTimeRange = earlistDateTimeRange.Union(startPeriod);
						modified = true;
					}

					var endPeriod = this.GetNearestDateTimeRange(period, earlistDateTimeRange.EndDateTime);
					if (endPeriod != null && endPeriod.Contains(earlistDateTimeRange.EndDateTime))
					{
						earlistDateTimeRange = earlistDateTimeRange.Union(endPeriod);
						modified = true;
					}

					if (modified)
					{
						periodList.RemoveAt(i);
						// After a merge the scan restarts from index 0 (the loop's ++i turns -1
						// into 0), because the widened range may now reach periods already passed
						// over.
						i = -1;
					}
				}
			}

			return earlistDateTimeRange;
		}

		public DateTimeRange GetNearestDateTimeRange(Period period)
		{
			return GetNearestDateTimeRange(period, TAStoreService.Instance.GetStoreDateTime());
		}

		private DateTimeRange GetNearestDateTimeRange(Period period, DateTime currentDateTime)
		{
			// oneDay is true when either time is set; the result then covers one date's time
			// window instead of a run of whole days.
			var oneDay = !string.IsNullOrEmpty(period.StartTime) ||
				!string.IsNullOrEmpty(period.EndTime);

			var startTime = !string.IsNullOrEmpty(period.StartTime) ?
				this.GetTime(period.StartTime) : TimeSpan.Zero;
			var endTime = !string.IsNullOrEmpty(period.EndTime) ?
				this.GetTime(period.EndTime) : new TimeSpan(1, 0, 0, 0);
			// Past today's end time the search moves to tomorrow: end 18:00 and now 19:30 gives
			// tomorrow 00:00.
			if (currentDateTime.TimeOfDay > endTime)
			{
				currentDateTime = currentDateTime.AddDays(1).Date;
			}
			else if (currentDateTime.TimeOfDay == TimeSpan.Zero &&
				currentDateTime.TimeOfDay == (currentDateTime + endTime).TimeOfDay)
			{
				// Reached at exactly midnight when the end time is a whole number of days, as with
				// the 24:00 default; the search then moves back a day, so Tuesday 00:00 becomes
				// Monday 00:00.
				currentDateTime = currentDateTime.AddDays(-1).Date;
			}

			var dateConstraint = this.GetDateConstraint(period);
			// A period that has not started yet is searched from its start date.
			if (currentDateTime < dateConstraint.StartDateTime)
			{
				currentDateTime = dateConstraint.StartDateTime;
			}

			var weekdayRangeNearestConstraint = this.GetNearestWeekDaysRange(period.WeekDays, currentDateTime, oneDay);
			var intersectionRange = dateConstraint.Intersect(weekdayRangeNearestConstraint);
			if (intersectionRange != null)
			{
				if (oneDay)
				{
					// In one-day mode the range shrinks to a single date: the search date or the
					// intersection's start, whichever is later.
					var currentDate = currentDateTime.Date > intersectionRange.StartDateTime ?
						currentDateTime.Date : intersectionRange.StartDateTime;
					intersectionRange = new DateTimeRange(currentDate, currentDate);
				}

				intersectionRange.SetTime(startTime, endTime);
				// The range is dropped if it ended before the search point or its start comes
				// after its end.
				if (currentDateTime > intersectionRange.EndDateTime ||
					intersectionRange.StartDateTime > intersectionRange.EndDateTime)
				{
					intersectionRange = null;
				}
			}

			return intersectionRange;
		}

		private bool IsPeriodValid(Period period)
		{
			var currentDateTime = TAStoreService.Instance.GetStoreDateTime();
			// Each bound that is present must hold at the current store time; times compare
			// against time of day alone, so a 09:00 to 17:00 period fails at 18:00 on any date.
			if (!string.IsNullOrEmpty(period.StartDate))
			{
				var startDate = GetDate(period.StartDate);
				if (startDate > currentDateTime.Date)
				{
					return false;
				}
			}

			if (!string.IsNullOrEmpty(period.EndDate))
			{
				var endDate = GetDate(period.EndDate);
				if (endDate < currentDateTime.Date)
				{
					return false;
				}
			}

			if (!string.IsNullOrEmpty(period.StartTime))
			{
				var startTime = GetTime(period.StartTime);
				if (startTime > currentDateTime.TimeOfDay)
				{
					return false;
				}
			}

			if (!string.IsNullOrEmpty(period.EndTime))
			{
				var endTime = GetTime(period.EndTime);
				if (endTime < currentDateTime.TimeOfDay)
				{
					return false;
				}
			}

			if (period.WeekDays != Period.WeekDay.Any &&
				!this.IsWeekDayMatch(period.WeekDays, currentDateTime))
			{
				return false;
			}

			return true;
		}

		private DateTimeRange GetNearestWeekDaysRange(Period.WeekDay weekDays, DateTime currentDateTime, bool oneDay)
		{
			if (weekDays == Period.WeekDay.Any)
			{
				return DateTimeRange.Any;
			}

			DateTime? startDate = null;
			// Multi-day mode first walks back to the earliest day of the matching run containing
			// the search date; if that date does not match, the first matching day ahead is taken,
			// and one-day mode always does this with end equal to start. Otherwise the end walks
			// forward to the run's last day. Example: Mon|Tue|Wed searched on Tuesday gives Monday
			// to Wednesday; searched on Friday, next Monday to Wednesday.
			if (!oneDay)
			{
				startDate = this.GetMatchWeekDayDate(weekDays, currentDateTime, -1, false);
			}
			if (!startDate.HasValue)
			{
				startDate = this.GetMatchWeekDayDate(weekDays, currentDateTime, 1, true);
			}
			Debug.Assert(startDate.HasValue, "Unmatched start weekday should not happen. Something wrong with the logic");

			DateTime? endDate = startDate;
			if (!oneDay)
			{
				endDate = this.GetMatchWeekDayDate(weekDays, startDate.Value, 1, false);
			}
			Debug.Assert(startDate.HasValue, "Unmatched end weekday should not happen. Something wrong with the logic");

			return new DateTimeRange(startDate.Value, endDate.Value);
		}

		/// <summary>
		/// Checks up to seven days from the date, stepping by direction. With firstMatch it returns
		/// the first matching day; otherwise the last day of the matching run that begins at the
		/// date, or null if the date itself fails.
		/// </summary>
		private DateTime? GetMatchWeekDayDate(Period.WeekDay weekDays, DateTime currentDateTime, int direction, bool firstMatch)
		{
			DateTime? retVal = null;
			for (int index = 0; index < daysInWeek; ++index)
			{
				var date = currentDateTime.Date.AddDays(index * direction);
				var isMatch = this.IsWeekDayMatch(weekDays, date);
				if (isMatch)
				{
					retVal = date;
				}

				if ((firstMatch && isMatch) || (!firstMatch && !isMatch))
				{
					break;
				}
			}

			return retVal;
		}

		private bool IsWeekDayMatch(Period.WeekDay weekDays, DateTime date)
		{
			var weekday = this.GetWeekDay(date);
			return EnumExtension.HasFlags(weekDays, weekday);
		}

		private DateTimeRange GetDateConstraint(Period period)
		{
			var startDate = !string.IsNullOrEmpty(period.StartDate) ?
				this.GetDate(period.StartDate) : DateTime.MinValue;
			var endDate = !string.IsNullOrEmpty(period.EndDate) ?
				this.GetDate(period.EndDate) : DateTime.MaxValue;

			return new DateTimeRange(startDate, endDate);
		}

		private Period.WeekDay GetWeekDay(DateTime date)
		{
			return Period.ConvertToWeekDay(date.DayOfWeek);
		}

		private DateTime GetDate(string dateString)
		{
			return Backend.TimeManager.ConvertStringToDate(dateString);
		}

		private TimeSpan GetTime(string timeString)
		{
			return Backend.TimeManager.ConvertStringToTimeSpan(timeString);
		}
	}
}
