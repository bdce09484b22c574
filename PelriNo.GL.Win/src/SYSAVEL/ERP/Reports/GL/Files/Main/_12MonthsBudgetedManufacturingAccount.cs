using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: 12 months budgeted manufacturing account.
    /// </summary>
    public class _12MonthsBudgetedManufacturingAccount : XtraReport
    {
    }
}
