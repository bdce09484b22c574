using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Debit Notes": a report of APDN rows (PelriNo.BO.AP.APDN).
    /// </summary>
    public class CreditorDebitNote : XtraReport
    {
    }
}
