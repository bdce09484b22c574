using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Profit and loss account comparison three columns with budget.
    /// </summary>
    public class ProfitAndLossAccountComparison_3_ColumnsWithBudget : XtraReport
    {
    }
}
