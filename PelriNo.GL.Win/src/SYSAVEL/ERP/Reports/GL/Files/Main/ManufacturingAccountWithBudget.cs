using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Manufacturing account with budget.
    /// </summary>
    public class ManufacturingAccountWithBudget : XtraReport
    {
    }
}
