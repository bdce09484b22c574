using DevExpress.XtraReports.UI;

namespace FinancialAdvisor.Reports
{
    /// <summary>
    /// Report: Efficiency ratios.
    /// </summary>
    public class EfficiencyRatios : XtraReport
    {
    }
}
