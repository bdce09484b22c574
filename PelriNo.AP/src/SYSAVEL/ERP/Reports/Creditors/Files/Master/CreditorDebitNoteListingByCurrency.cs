using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Debit Notes Listing By Currency": a report of APDN rows (PelriNo.BO.AP.APDN).
    /// </summary>
    public class CreditorDebitNoteListingByCurrency : XtraReport
    {
    }
}
