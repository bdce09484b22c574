/*
 * Period filter for the supplier deposit listing; it adds nothing to CreditorPeriodReportFilter.
 */
using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Supplier deposits of the period.
    /// </summary>
    public class CreditorDepositListingFilter : CreditorPeriodReportFilter
    {
        /// <summary>
        /// The provider goes unchanged to the base constructor.
        /// </summary>
        public CreditorDepositListingFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
