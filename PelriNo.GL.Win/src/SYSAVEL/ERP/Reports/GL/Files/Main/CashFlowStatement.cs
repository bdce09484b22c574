using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Cash flow statement.
    /// </summary>
    public class CashFlowStatement : XtraReport
    {
    }
}
