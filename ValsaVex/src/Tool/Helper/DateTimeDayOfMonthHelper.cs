/*
 * Provides DateTime and DateTimeOffset extensions that rebuild a value from its parts, pinning it
 * to a month boundary, a day boundary or a zero offset, plus a few simple comparisons. Results
 * built with new DateTime have DateTimeKind Unspecified, whatever the input's kind.
 */
using System;
using ValsaVex.Tool.GlobalAppSettings;

namespace ValsaVex.Tool.Helper
{
    public static class DateTimeDayOfMonthHelper
    {
        /// <summary>
        /// Builds the current UTC time from its parts with offset zero, so precision stops at
        /// milliseconds.
        /// </summary>
        public static DateTimeOffset ObtainCurrentUTC()
        {
            return new DateTimeOffset(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, DateTime.UtcNow.Hour, DateTime.UtcNow.Minute, DateTime.UtcNow.Second, DateTime.UtcNow.Millisecond, TimeSpan.Zero);
        }
        public static DateTime FirstDayOfMonth(this DateTime value)
        {
            return new DateTime(value.Year, value.Month, 1);
        }

        public static DateTime FirstDayOfMonthWithTimeZero(this DateTime value)
        {
            return new DateTime(value.Year, value.Month, 1, 0, 0, 0);
        }

        public static DateTime AddTimeStartOfDate(this DateTime value)
        {
            return new DateTime(value.Year,value.Month,value.Day, 0, 0, 0);
        }

        /// <summary>
        /// Sets 23:59:00, not the last tick of the day: the 10th at 08:30 becomes the 10th at
        /// 23:59:00, leaving later times in that minute beyond it.
        /// </summary>
        public static DateTime AddMidnightForDate(this DateTime value) 
        {
            return new DateTime(value.Year, value.Month, value.Day, 23, 59, 0);
        }

        /// <summary>
        /// Keeps the wall-clock parts and replaces the offset with zero without converting: 09:00
        /// at +10:00 becomes 09:00 at +00:00.
        /// </summary>
        public static DateTimeOffset DateTimeOffsetHelper(this DateTimeOffset datetimeoffset)
        {
            return new DateTimeOffset(datetimeoffset.Year, datetimeoffset.Month, datetimeoffset.Day, datetimeoffset.Hour, datetimeoffset.Minute, datetimeoffset.Second, datetimeoffset.Millisecond, TimeSpan.Zero);
        }

        public static int DaysInMonth(this DateTime value)
        {
            return DateTime.DaysInMonth(value.Year, value.Month);
        }

        public static DateTime LastDayOfMonth(this DateTime value)
        {
            return new DateTime(value.Year, value.Month, value.DaysInMonth());
        }

        public static bool IsTwodatesareOnMinimum(this DateTime date1, DateTime date2)
        {
            return date1 == DateTime.MinValue || date2 == DateTime.MinValue;
        }
        public static bool IsStartDateGreaterThanEndDate(this DateTime startdate, DateTime enddate)
        {
            return startdate > enddate;
        }

        public static bool IsDateMinimumValue(this DateTime datevalue)
        {
            return datevalue == DateTime.MinValue;
        }
    }
}
