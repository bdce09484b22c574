using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: 12 months profit and loss account.
    /// </summary>
    public class _12MonthsProfitAndLossAccount : XtraReport
    {
    }
}
