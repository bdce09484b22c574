using PelriNo.AP.Filters;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Debit Notes Listing": a report of APDN rows (PelriNo.BO.AP.APDN).
    /// Its own model: the filter parameters of a APDNListingReportFilter.
    /// </summary>
    public class CreditorDebitNoteListing : ListingReport
    {
        public CreditorDebitNoteListing()
            : base(new APDNListingReportFilter(null))
        {
        }
    }
}
