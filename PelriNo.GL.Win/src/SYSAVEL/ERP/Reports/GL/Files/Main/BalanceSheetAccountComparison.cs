using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Balance sheet account comparison.
    /// </summary>
    public class BalanceSheetAccountComparison : XtraReport
    {
    }
}
