using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Fixed assets three columns.
    /// </summary>
    public class FixedAssetsThreeColumns : XtraReport
    {
    }
}
