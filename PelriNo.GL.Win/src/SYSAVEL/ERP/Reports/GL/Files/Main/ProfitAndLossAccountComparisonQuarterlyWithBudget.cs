using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Profit and loss account comparison quarterly with budget.
    /// </summary>
    public class ProfitAndLossAccountComparisonQuarterlyWithBudget : XtraReport
    {
    }
}
