using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Filters
{
    /// <summary>
    /// Supplier aging by project in twelve monthly columns.
    /// </summary>
    public class CreditorAging12MonthsByProjectFilter : CreditorAging12MonthsFilter
    {
        public CreditorAging12MonthsByProjectFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
