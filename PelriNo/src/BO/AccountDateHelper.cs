using System;

namespace PelriNo.BO
{
    /// <summary>
    /// Dates the credit checks and period calculations start from.
    /// </summary>
    public static class AccountDateHelper
    {
        /// <summary>
        /// Today's date without the time of day, as the database functions take it.
        /// </summary>
        public static DateTime Today()
        {
            return DateTime.Today;
        }

        public static DateTime MonthStart(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// The last day of the date's month.
        /// </summary>
        public static DateTime MonthEnd(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
        }
    }
}
