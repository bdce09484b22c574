using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Manufacturing account comparison quarterly.
    /// </summary>
    public class ManufacturingAccountComparisonQuarterly : XtraReport
    {
    }
}
