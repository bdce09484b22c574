using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Bills listed by date and supplier.
    /// </summary>
    public class BillListingReportFilter : ListingReportFilter
    {
        public BillListingReportFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider, "DocDate", "Creditor.CompanyCode")
        {
        }
    }
}
