using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Payments listed by date and supplier.
    /// </summary>
    public class PayBillListingReportFilter : ListingReportFilter
    {
        public PayBillListingReportFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider, "DocDate", "Creditor.CompanyCode")
        {
        }
    }
}
