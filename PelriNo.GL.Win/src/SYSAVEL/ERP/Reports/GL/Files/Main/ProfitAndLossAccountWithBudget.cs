using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Profit and loss account with budget.
    /// </summary>
    public class ProfitAndLossAccountWithBudget : XtraReport
    {
    }
}
