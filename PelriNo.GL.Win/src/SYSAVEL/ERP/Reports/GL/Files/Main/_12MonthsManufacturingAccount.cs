using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: 12 months manufacturing account.
    /// </summary>
    public class _12MonthsManufacturingAccount : XtraReport
    {
    }
}
