using DevExpress.XtraReports.UI;

namespace FinancialAdvisor.Reports
{
    /// <summary>
    /// Report: Performance ratios.
    /// </summary>
    public class PerformanceRatios : XtraReport
    {
    }
}
