using DevExpress.XtraReports.UI;

namespace FinancialAdvisor.Reports
{
    /// <summary>
    /// Report: Liquidity ratios.
    /// </summary>
    public class LiquidityRatios : XtraReport
    {
    }
}
