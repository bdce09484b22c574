using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Changes to bills in the period.
    /// </summary>
    public class PurchasesAuditTrailFilter : CreditorPeriodReportFilter
    {
        public PurchasesAuditTrailFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
