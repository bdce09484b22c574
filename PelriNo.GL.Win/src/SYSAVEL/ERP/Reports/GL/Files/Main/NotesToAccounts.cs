using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Notes to accounts.
    /// </summary>
    public class NotesToAccounts : XtraReport
    {
    }
}
