using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Credit Notes Listing": a report of APCN rows (PelriNo.BO.AP.APCN).
    /// Its own model: the filter parameters of a APCNListingReportFilter.
    /// </summary>
    public class CreditorCreditNoteListing : ListingReport
    {
        public CreditorCreditNoteListing()
            : base(new APCNListingReportFilter(null))
        {
        }
    }
}
