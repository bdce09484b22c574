using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Bank reconciliation checklist with summary.
    /// </summary>
    public class BankReconciliationChecklistWithSummary : XtraReport
    {
    }
}
