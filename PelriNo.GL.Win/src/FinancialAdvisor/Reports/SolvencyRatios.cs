using DevExpress.XtraReports.UI;

namespace FinancialAdvisor.Reports
{
    /// <summary>
    /// Report: Solvency ratios.
    /// </summary>
    public class SolvencyRatios : XtraReport
    {
    }
}
