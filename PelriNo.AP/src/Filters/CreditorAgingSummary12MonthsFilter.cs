using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier aging summary in twelve monthly columns.
    /// </summary>
    public class CreditorAgingSummary12MonthsFilter : CreditorAging12MonthsFilter
    {
        public CreditorAgingSummary12MonthsFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
