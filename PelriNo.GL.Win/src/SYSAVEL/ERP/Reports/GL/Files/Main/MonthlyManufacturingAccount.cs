using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Monthly manufacturing account.
    /// </summary>
    public class MonthlyManufacturingAccount : XtraReport
    {
    }
}
