using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Changes to supplier debit notes in the period.
    /// </summary>
    public class SupplierDNAuditTrailFilter : CreditorPeriodReportFilter
    {
        public SupplierDNAuditTrailFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
