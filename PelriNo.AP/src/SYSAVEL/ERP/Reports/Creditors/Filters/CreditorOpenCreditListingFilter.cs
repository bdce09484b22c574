using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Supplier credits of the period not yet matched.
    /// </summary>
    public class CreditorOpenCreditListingFilter : CreditorPeriodReportFilter
    {
        public CreditorOpenCreditListingFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
