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

        public static DateTime MonthStart(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }
    }
}
