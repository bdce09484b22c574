using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Credit Notes Listing With Details": a report of APCN rows (PelriNo.BO.AP.APCN).
    /// </summary>
    public class CreditorCreditNoteListingWithDetails : XtraReport
    {
    }
}
