using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Manufacturing account comparison quarterly with budget.
    /// </summary>
    public class ManufacturingAccountComparisonQuarterlyWithBudget : XtraReport
    {
    }
}
