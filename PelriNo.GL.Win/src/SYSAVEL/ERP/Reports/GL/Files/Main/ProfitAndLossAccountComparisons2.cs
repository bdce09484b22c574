using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Profit and loss account comparisons2.
    /// </summary>
    public class ProfitAndLossAccountComparisons2 : XtraReport
    {
    }
}
