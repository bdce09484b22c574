/*
 * Widens the supplier aging filter to twelve monthly columns; its selection criteria are inherited
 * unchanged.
 */
using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier aging in twelve monthly columns.
    /// </summary>
    public class CreditorAging12MonthsFilter : CreditorAgingFilter
    {
        public CreditorAging12MonthsFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }

        /// <summary>
        /// UpdateMonthCaptions sizes Months from this, so with a March AsOfDate the captions run
        /// back to April of the year before.
        /// </summary>
        protected override int MonthCount
        {
            get { return 12; }
        }
    }
}
