// Stand-in for QuickEngine's DateTime extensions (QuickEngine.Extensions): IsSameDay.
using System;

namespace QuickEngine.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Same calendar date (year, month, day), whatever the time of day.
        /// </summary>
        public static bool IsSameDay(this DateTime date, DateTime other)
        {
            return date.Date == other.Date;
        }
    }
}
