using System;
using System.Globalization;
using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier report filter over the months up to AsOfDate's month, one result column each.
    /// </summary>
    public abstract class CreditorMonthlyReportFilter : CreditorReportFilter
    {
        protected CreditorMonthlyReportFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
            AsOfDate = DateTime.Today;
        }

        public DateTime AsOfDate { get; set; }

        /// <summary>
        /// Month numbers of the columns, oldest first; column "Month" + number shows that month.
        /// </summary>
        public int[] cMonthss { get; private set; } = new int[0];

        /// <summary>
        /// Captions of the same columns, as three-letter English month names.
        /// </summary>
        public string[] Monthss { get; private set; } = new string[0];

        /// <summary>
        /// Fills the two lists for the given number of months, the last being AsOfDate's month.
        /// </summary>
        public void UpdateMonthCaption(int months)
        {
            cMonthss = new int[months];
            Monthss = new string[months];
            for (int i = 0; i < months; i++)
            {
                DateTime month = AsOfDate.AddMonths(i - months + 1);
                cMonthss[i] = month.Month;
                Monthss[i] = month.ToString("MMM", CultureInfo.InvariantCulture);
            }
        }
    }
}
