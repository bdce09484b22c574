using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Supplier knock-off matches of the period.
    /// </summary>
    public class CreditorMatchingListingFilter : CreditorPeriodReportFilter
    {
        public CreditorMatchingListingFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
