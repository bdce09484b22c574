using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Manufacturing account three columns with budget.
    /// </summary>
    public class ManufacturingAccount_3_ColumnsWithBudget : XtraReport
    {
    }
}
