using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Manufacturing account comparison.
    /// </summary>
    public class ManufacturingAccountComparison : XtraReport
    {
    }
}
