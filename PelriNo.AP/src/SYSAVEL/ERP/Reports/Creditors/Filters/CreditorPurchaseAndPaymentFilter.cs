using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Supplier purchases and payments by month.
    /// </summary>
    public class CreditorPurchaseAndPaymentFilter : CreditorMonthlyReportFilter
    {
        public CreditorPurchaseAndPaymentFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
