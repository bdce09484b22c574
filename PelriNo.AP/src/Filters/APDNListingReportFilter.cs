using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier debit notes listed by date and supplier.
    /// </summary>
    public class APDNListingReportFilter : ListingReportFilter
    {
        public APDNListingReportFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider, "DocDate", "Creditor.CompanyCode")
        {
        }
    }
}
