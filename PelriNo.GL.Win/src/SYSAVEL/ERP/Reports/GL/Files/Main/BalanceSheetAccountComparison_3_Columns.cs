using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Balance sheet account comparison three columns.
    /// </summary>
    public class BalanceSheetAccountComparison_3_Columns : XtraReport
    {
    }
}
