using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier credit notes listed by date and supplier.
    /// </summary>
    public class APCNListingReportFilter : ListingReportFilter
    {
        public APCNListingReportFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider, "DocDate", "Creditor.CompanyCode")
        {
        }
    }
}
