using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Monthly profit and loss account.
    /// </summary>
    public class MonthlyProfitAndLossAccount : XtraReport
    {
    }
}
