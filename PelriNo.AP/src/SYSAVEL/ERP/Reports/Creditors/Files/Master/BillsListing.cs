using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Bills Listing": a report of Bills rows (PelriNo.BO.AP.Bills).
    /// Its own model: the filter parameters of a BillListingReportFilter.
    /// </summary>
    public class BillsListing : ListingReport
    {
        public BillsListing()
            : base(new BillListingReportFilter(null))
        {
        }
    }
}
