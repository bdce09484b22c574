using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Notes to accounts comparison.
    /// </summary>
    public class NotesToAccountsComparison : XtraReport
    {
    }
}
