using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier categories listed by code.
    /// </summary>
    public class CreditorCategoryListingFilter : ListingReportFilter
    {
        public CreditorCategoryListingFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider, "CategoryCode")
        {
        }
    }
}
