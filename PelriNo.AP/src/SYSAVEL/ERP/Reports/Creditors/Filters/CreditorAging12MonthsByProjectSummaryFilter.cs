using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Supplier aging summary by project in twelve monthly columns.
    /// </summary>
    public class CreditorAging12MonthsByProjectSummaryFilter : CreditorAging12MonthsFilter
    {
        public CreditorAging12MonthsByProjectSummaryFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
