/*
 * Extension methods that move a DateTime to the last whole second of its day or month.
 */
using System;

namespace BelraBex
{
    public static class DateTimeExtensions
    {
        public static DateTime ToEndOfDay(this DateTime pDateTime)
        {
            // Sub-second precision is dropped, so the result is 23:59:59.000, not the last tick of
            // the day.
            return pDateTime.Date.AddDays(1).AddSeconds(-1);
        }

        public static DateTime ToEndOfMonth(this DateTime pDateTime)
        {
            // The first of the next month minus one second lands on the month's true last day,
            // e.g. 28, 29, 30 or 31.
            return new DateTime(pDateTime.Year, pDateTime.Month, 1, 0, 0, 0, pDateTime.Kind).AddMonths(1).AddSeconds(-1);
        }
    }
}
