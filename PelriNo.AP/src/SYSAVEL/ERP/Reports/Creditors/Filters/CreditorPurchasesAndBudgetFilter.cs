using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Supplier purchases against budget by month.
    /// </summary>
    public class CreditorPurchasesAndBudgetFilter : CreditorMonthlyReportFilter
    {
        public CreditorPurchasesAndBudgetFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
