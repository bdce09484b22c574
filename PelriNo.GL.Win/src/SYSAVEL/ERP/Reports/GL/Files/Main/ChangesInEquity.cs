using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Changes in equity.
    /// </summary>
    public class ChangesInEquity : XtraReport
    {
    }
}
