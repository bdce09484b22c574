using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Fixed assets.
    /// </summary>
    public class FixedAssets : XtraReport
    {
    }
}
