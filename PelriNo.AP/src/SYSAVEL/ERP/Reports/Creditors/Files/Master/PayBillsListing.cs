using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Pay Bills Listing": a report of Payment rows (PelriNo.BO.GL.Payment).
    /// Its own model: the filter parameters of a PayBillListingReportFilter.
    /// </summary>
    public class PayBillsListing : ListingReport
    {
        public PayBillsListing()
            : base(new PayBillListingReportFilter(null))
        {
        }
    }
}
