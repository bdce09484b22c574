using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Manufacturing account with details.
    /// </summary>
    public class ManufacturingAccountWithDetails : XtraReport
    {
    }
}
