using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Manufacturing account comparisions with budget.
    /// </summary>
    public class ManufacturingAccountComparisionsWithBudget : XtraReport
    {
    }
}
