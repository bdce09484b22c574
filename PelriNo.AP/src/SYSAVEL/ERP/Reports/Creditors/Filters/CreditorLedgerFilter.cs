using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Supplier ledger: the entries of the period.
    /// </summary>
    public class CreditorLedgerFilter : CreditorPeriodReportFilter
    {
        public CreditorLedgerFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
