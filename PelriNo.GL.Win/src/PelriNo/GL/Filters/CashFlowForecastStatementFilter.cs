/*
 * Holds the settings of a cash flow forecast: start date, period frequency and column count.
 * DoValidation checks the column count. GetForecastAsOfDate turns the settings into consecutive
 * date ranges, one per column, each ending the day before the next begins. The caller supplies the
 * array, which needs at least ColumnNumber rows and two columns.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using PelriNo.Enums;
using PelriNo.Sys;

namespace PelriNo.GL.Filters
{
    /// <summary>
    /// Cash flow forecast statement: ColumnNumber periods (1 to 12) of the frequency from the
    /// as-of date, by default five weeks from the working date.
    /// </summary>
    [DomainComponent]
    public class CashFlowForecastStatementFilter
    {
        public CashFlowForecastStatementFilter(IObjectSpaceProvider objectSpaceProvider)
        {
            ObjectSpaceProvider = objectSpaceProvider;
        }

        public IObjectSpaceProvider ObjectSpaceProvider { get; }

        /// <summary>
        /// Read once, when the filter is constructed, so a later change of the working date does
        /// not move it.
        /// </summary>
        public DateTime Date { get; set; } = GlobalData.AccountDate.CurrentWorkingDate;

        public ForecastFrequency Frequency { get; set; } = ForecastFrequency.Weekly;

        public int ColumnNumber { get; set; } = 5;

        public void DoValidation()
        {
            if (ColumnNumber < 1 || ColumnNumber > 12)
                throw new UserFriendlyException("The number of columns must be from 1 to 12.");
        }

        /// <summary>
        /// Uses the current property values without validating them, so call DoValidation first.
        /// </summary>
        public void GetForecastAsOfDate(DateTime?[,] asOfDate)
        {
            GetForecastAsOfDate(Date, Frequency, ColumnNumber, asOfDate);
        }

        /// <summary>
        /// Fills the first and last day of each of the columns' periods, from the date on.
        /// </summary>
        public static void GetForecastAsOfDate(DateTime date, ForecastFrequency frequency, int columnNumber, DateTime?[,] asOfDate)
        {
            // Example, Weekly from day D: column 0 gets D to D+6, column 1 gets D+7 to D+13, and
            // so on.
            for (int column = 0; column < columnNumber; column++)
            {
                DateTime next = NextPeriod(date, frequency);
                asOfDate[column, 0] = date;
                // Ending one day before the next start makes periods touch without overlapping.
                // Because each step starts from the previous result, a month-end clamp by
                // AddMonths carries into later columns.
                asOfDate[column, 1] = next.AddDays(-1);
                date = next;
            }
        }

        private static DateTime NextPeriod(DateTime date, ForecastFrequency frequency)
        {
            switch (frequency)
            {
                case ForecastFrequency.Daily: return date.AddDays(1);
                case ForecastFrequency.Weekly: return date.AddDays(7);
                case ForecastFrequency.BiWeekly: return date.AddDays(14);
                case ForecastFrequency.Quarterly: return date.AddMonths(3);
                case ForecastFrequency.HalfYearly: return date.AddMonths(6);
                case ForecastFrequency.Yearly: return date.AddYears(1);
                // Any frequency not listed above steps one month.
                default: return date.AddMonths(1);
            }
        }
    }
}
