using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Debit Notes With Tax in Multi Currency": a report of APDN rows (PelriNo.BO.AP.APDN).
    /// </summary>
    public class CreditorDebitNoteWithMultiCurrency : XtraReport
    {
    }
}
