using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Cash flow statement with net flow.
    /// </summary>
    public class CashFlowStatementWithNetFlow : XtraReport
    {
    }
}
