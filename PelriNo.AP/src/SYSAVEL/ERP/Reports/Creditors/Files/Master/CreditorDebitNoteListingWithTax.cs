using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Master
{
    /// <summary>
    /// "Debit Notes Listing With Tax": a report of APDN rows (PelriNo.BO.AP.APDN).
    /// </summary>
    public class CreditorDebitNoteListingWithTax : XtraReport
    {
    }
}
