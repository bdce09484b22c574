using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Cash flow status.
    /// </summary>
    public class CashFlowStatus : XtraReport
    {
    }
}
