/*
 * Turns dates and time spans into short text. A span is shown as a run of components from a
 * biggest down to a smallest, for example "26h 03m 04s". GetFormat builds a composite format
 * string for the chosen range and caches it, and a formatter chosen by the biggest component
 * supplies the numbers. Labels, zero padding and separator come from the static FormatConfig,
 * which SetConfig replaces.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Globalization;

namespace TaltaTix.Utilities
{
    public static class TimeFormat
    {
        /// <summary>
        /// A component pattern such as "{0}d" gets a numbered token such as "{0:0}" put in place of
        /// its {0}. The first component uses FirstComponentFormat and later ones use
        /// OtherComponentFormat for padding.
        /// </summary>
        public class FormatConfig
        {
            public string DateFormat = "dd/MM/yy";
            public string FirstComponentFormat = "0";
            public string OtherComponentFormat = "00";
            public string Separator = " ";
            public string DayFormat = "{0}d";
            public string HourFormat = "{0}h";
            public string MinuteFormat = "{0}m";
            public string SecondFormat = "{0}s";
        }

        /// <summary>
        /// Second through Day run from 0 to 3, so ranges are walked by integer arithmetic. Auto is
        /// -1 and is resolved to a real component before formatting.
        /// </summary>
        public enum Component
        {
            Auto = -1,
            Second = 0,
            Minute,
            Hour,
            Day,
        }

        const int smallestComponentInt = (int)Component.Second;
        const int biggestComponentInt = (int)Component.Day;

        public static void SetConfig(FormatConfig config)
        {
            TimeFormat.config = config;
        }

        /// <summary>
        /// Uses invariant culture, so the output does not follow the device locale.
        /// </summary>
        public static string Format(this DateTime date)
        {
            return date.ToString(config.DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Shows one component chosen by the span's size and clamped into the limits. With the
        /// defaults, 90 minutes gives "1h", and 30 seconds is raised to Minute and gives "0m".
        /// </summary>
        public static string FormatBiggestComponentOnly(this TimeSpan duration, Component biggestLimit = Component.Day, Component smallestLimit = Component.Minute)
        {
            Component biggestComponent = GetBiggestComponent(duration);
            if (biggestComponent > biggestLimit)
            {
                biggestComponent = biggestLimit;
            }
            else if (biggestComponent < smallestLimit)
            {
                biggestComponent = smallestLimit;
            }

            return duration.Format(biggestComponent, biggestComponent);
        }

        /// <summary>
        /// Shows componentCount components, walking down from biggest. The count is capped at 4,
        /// the number of components from Second to Day.
        /// </summary>
        public static string Format(this TimeSpan duration, Component biggest, int componentCount)
        {
            int componentCountLimit = biggestComponentInt - smallestComponentInt + 1;
            if (componentCount > componentCountLimit)
            {
                Debug.LogAssertion(string.Format("TimeFormat component count is exceeding limit, componentCount: {0}", componentCount));
                componentCount = componentCountLimit;
            }

            if (biggest == Component.Auto)
            {
                biggest = GetBiggestComponent(duration);
            }

            // A window that would run below Second is shifted up, not cut. For example, biggest
            // Minute with a count of 3 becomes Hour through Second, giving "1h 02m 03s".
            int smallestUsingIntComponent = (int)biggest - (componentCount - 1);
            if (smallestUsingIntComponent < 0)
            {
                smallestUsingIntComponent = 0;
                    biggest = (Component)(smallestUsingIntComponent + componentCount - 1);
            }

            Component smallestUsingComponent = (Component)smallestUsingIntComponent;
            string format = GetFormat(biggest, smallestUsingComponent);
            return duration.Format(format, biggest);
        }

        /// <summary>
        /// An Auto biggest is taken from the span's size but is never set below smallest, so a 40
        /// second span with smallest Minute is formatted from Minute.
        /// </summary>
        public static string Format(this TimeSpan duration, Component biggest = Component.Hour, Component smallest = Component.Second)
        {
            if (smallest == Component.Auto)
            {
                smallest = Component.Second;
            }

            if (biggest == Component.Auto)
            {
                biggest = GetBiggestComponent(duration);
                if (biggest < smallest)
                {
                    biggest = smallest;
                }
            }

            string format = GetFormat(biggest, smallest);
            return duration.Format(format, biggest);
        }

        /// <summary>
        /// Picks the largest unit whose total is at least one; zero and negative spans fall through
        /// to Second.
        /// </summary>
        static Component GetBiggestComponent(TimeSpan duration)
        {
            Component biggestComponent;
            if (duration.TotalDays >= 1.0)
            {
                biggestComponent = Component.Day;
            }
            else if (duration.TotalHours >= 1.0)
            {
                biggestComponent = Component.Hour;
            }
            else if (duration.TotalMinutes >= 1.0)
            {
                biggestComponent = Component.Minute;
            }
            else
            {
                biggestComponent = Component.Second;
            }

            return biggestComponent;
        }

        /// <summary>
        /// An Auto end widens the range to Day through Second. A biggest below smallest is raised
        /// to smallest, so at least one component is always produced.
        /// </summary>
        static string GetFormat(Component biggest, Component smallest)
        {
            if (smallest == Component.Auto || biggest == Component.Auto)
            {
                smallest = Component.Second;
                biggest = Component.Day;
            }

            if (biggest < smallest)
            {
                biggest = smallest;
            }

            string result;
            // ComponentPair inherits Tuple's value-based Equals and GetHashCode, so a new pair
            // with the same two components finds the cached string.
            var key = new ComponentPair(biggest, smallest);
            if(!cachedFormat.TryGetValue(key, out result))
            {
                var output = new List<string>();
                var biggestInt = (int)biggest;
                var smallestInt = (int)smallest;

                // Components are emitted from biggest down, so token index i matches the argument
                // the formatter passes at that position; Day to Second gives "{0:0}d {1:00}h
                // {2:00}m {3:00}s".
                for (int i = 0; i <= biggestInt - smallestInt; ++i)
                {
                    var component = (Component)(biggestInt - i);
                    output.Add(GetFormat(component, i));
                }

                result = string.Join(config.Separator, output.ToArray());

                cachedFormat[key] = result;
            }
            

            return result;
        }

        static string GetFormat(Component component, int index)
        {
            string componentConfig = index == 0 ? config.FirstComponentFormat : config.OtherComponentFormat;
            // Doubled braces become literal braces, so index 1 with "00" yields "{1:00}", and
            // putting that into "{0}h" gives "{1:00}h".
            string componentTokenTemplate = string.Format("{{{0}:{1}}}", index, componentConfig);

            var componentGetter = componentConfigMaps[component];
            string componentFormat = componentGetter();
            return string.Format(componentFormat, componentTokenTemplate);
        }

        private delegate string TimeFormatDelegate(TimeSpan duration, string format);

        static string Format(this TimeSpan duration, string format, Component biggestComponent)
        {
            // The formatter must match the biggest component, because that decides which value
            // sits at each argument index; Auto has no entry here.
            TimeFormatDelegate timeFormatDelegate = componentFunctionMaps[biggestComponent];
            return timeFormatDelegate(duration, format);
        }

        /// <summary>
        /// The first value is a floored total, so it holds every larger unit, while the rest are
        /// remainders within the next unit. For example, 1 day 2h 3m 4s formatted from Hour passes
        /// 26, 3 and 4. Values past the last index the format uses are ignored.
        /// </summary>
        static string FormatDay(TimeSpan duration, string format)
        {
            return string.Format(format, Mathf.FloorToInt((float)(duration.TotalDays)), duration.Hours, duration.Minutes, duration.Seconds);
        }

        static string FormatHour(TimeSpan duration, string format)
        {
            return string.Format(format, Mathf.FloorToInt((float)(duration.TotalHours)), duration.Minutes, duration.Seconds);
        }

        static string FormatMinute(this TimeSpan duration, string format)
        {
            return string.Format(format, Mathf.FloorToInt((float)duration.TotalMinutes), duration.Seconds);
        }

        static string FormatSecond(this TimeSpan duration, string format)
        {
            return string.Format(format, Mathf.FloorToInt((float)duration.TotalSeconds));
        }

        static FormatConfig config = new FormatConfig();

        static Dictionary<TimeFormat.Component, TimeFormatDelegate> componentFunctionMaps = new Dictionary<TimeFormat.Component, TimeFormatDelegate>
        {
            { Component.Day, FormatDay },
            { Component.Hour, FormatHour },
            { Component.Minute, FormatMinute },
            { Component.Second, FormatSecond },
        };

        /// <summary>
        /// The lambdas read config when they run, so the patterns come from whatever config is set
        /// at that moment.
        /// </summary>
        static Dictionary<TimeFormat.Component, Func<string>> componentConfigMaps = new Dictionary<TimeFormat.Component, Func<string>>
        {
            { Component.Day, () => config.DayFormat },
            { Component.Hour, () => config.HourFormat},
            { Component.Minute, ()=> config.MinuteFormat },
            { Component.Second, ()=> config.SecondFormat },
        };

        private class ComponentPair : Tuple<Component, Component>
        {
            public ComponentPair(Component biggest, Component smallest) : base(biggest, smallest)
            {
            }

            public Component Biggest
            {
                get
                {
                    return Item1;
                }
            }

            public Component Smallest
            {
                get
                {
                    return Item2;
                }
            }

        }

        static Dictionary<ComponentPair, string> cachedFormat = new Dictionary<ComponentPair, string>();
    }
}
