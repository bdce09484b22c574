/*
 * Lists suppliers through a single field filter on CompanyCode, which bounds or picks the supplier
 * codes shown.
 */
using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Suppliers listed by code.
    /// </summary>
    public class CreditorListingFilter : ListingReportFilter
    {
        public CreditorListingFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider, "CompanyCode")
        {
        }
    }
}
