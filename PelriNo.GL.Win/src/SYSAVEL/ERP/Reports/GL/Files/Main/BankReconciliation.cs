using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Bank reconciliation.
    /// </summary>
    public class BankReconciliation : XtraReport
    {
    }
}
