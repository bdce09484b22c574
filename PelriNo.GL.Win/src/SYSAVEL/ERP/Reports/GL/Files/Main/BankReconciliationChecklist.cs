using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Bank reconciliation checklist.
    /// </summary>
    public class BankReconciliationChecklist : XtraReport
    {
    }
}
