using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Balance sheet account quarterly.
    /// </summary>
    public class BalanceSheetAccountQuarterly : XtraReport
    {
    }
}
