using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Debit Notes With Journal Details (Consolidated)": a report of APDN rows (PelriNo.BO.AP.APDN).
    /// </summary>
    public class CreditorDebitNoteWithJournalDetailsConsolidated : XtraReport
    {
    }
}
