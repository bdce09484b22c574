using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Changes to supplier credit notes in the period.
    /// </summary>
    public class SupplierCNAuditTrailFilter : CreditorPeriodReportFilter
    {
        public SupplierCNAuditTrailFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
