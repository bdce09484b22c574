using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier aging summary, one row per supplier.
    /// </summary>
    public class CreditorAgingSummaryFilter : CreditorAgingFilter
    {
        public CreditorAgingSummaryFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
