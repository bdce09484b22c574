using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Bills With Journal Details (Consolidated)": a report of Bills rows (PelriNo.BO.AP.Bills).
    /// </summary>
    public class BillWithJournalDetailsConsolidated : XtraReport
    {
    }
}
