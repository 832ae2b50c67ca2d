/*
 * An inclusive start-to-end span of DateTime values supporting intersection, a covering union,
 * point containment and replacement of the time of day on its ends. Any spans the whole DateTime
 * range.
 */
using System;

namespace TaltaTix.Store
{
    public class DateTimeRange
    {
        public static readonly DateTimeRange Any = new DateTimeRange(DateTime.MinValue, DateTime.MaxValue);

        public DateTimeRange(DateTime start, DateTime end)
        {
            StartDateTime = start;
            EndDateTime = end;
        }

        public DateTime StartDateTime { get; private set; }

        public DateTime EndDateTime { get; private set; }

        public DateTimeRange Intersect(DateTimeRange other)
        {
            DateTime start = StartDateTime > other.StartDateTime ? StartDateTime : other.StartDateTime;
            DateTime end = EndDateTime < other.EndDateTime ? EndDateTime : other.EndDateTime;

            // Disjoint ranges give null rather than an empty range, and ranges that only touch
            // give a single-instant range.
            return start <= end ? new DateTimeRange(start, end) : null;
        }

        public DateTimeRange Union(DateTimeRange other)
        {
            DateTime start = StartDateTime < other.StartDateTime ? StartDateTime : other.StartDateTime;
            DateTime end = EndDateTime > other.EndDateTime ? EndDateTime : other.EndDateTime;

            // The result also covers any gap between the two, so Jan 1–2 united with Jan 5–6 gives
            // Jan 1–6.
            return new DateTimeRange(start, end);
        }

        public bool Contains(DateTime dateTime)
        {
            return dateTime >= StartDateTime && dateTime <= EndDateTime;
        }

        public void SetTime(TimeSpan startTime, TimeSpan endTime)
        {
            StartDateTime = StartDateTime.Date + startTime;
            // An unbounded end is left unbounded instead of being pinned to one day.
            if (EndDateTime < DateTime.MaxValue)
            {
                EndDateTime = EndDateTime.Date + endTime;
            }
        }
    }
}
