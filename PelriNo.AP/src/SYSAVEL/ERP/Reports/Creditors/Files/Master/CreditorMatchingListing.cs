using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// CreditorMatchingListing: a report of CreditorMatchingListingResult rows (PelriNo.AP.BO.CreditorMatchingListingResult).
    /// </summary>
    public class CreditorMatchingListing : XtraReport
    {
    }
}
