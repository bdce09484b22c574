using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Purchasers listed by staff code.
    /// </summary>
    public class PurchaserListingFilter : ListingReportFilter
    {
        public PurchaserListingFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider, "StaffCode")
        {
        }
    }
}
