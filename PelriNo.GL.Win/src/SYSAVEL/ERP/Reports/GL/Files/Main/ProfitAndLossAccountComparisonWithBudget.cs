using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Profit and loss account comparison with budget.
    /// </summary>
    public class ProfitAndLossAccountComparisonWithBudget : XtraReport
    {
    }
}
