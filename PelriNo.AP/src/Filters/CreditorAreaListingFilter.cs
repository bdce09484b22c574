using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier areas listed by code.
    /// </summary>
    public class CreditorAreaListingFilter : ListingReportFilter
    {
        public CreditorAreaListingFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider, "AreaCode")
        {
        }
    }
}
