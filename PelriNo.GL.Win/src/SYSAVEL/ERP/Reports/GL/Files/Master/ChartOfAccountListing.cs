using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Master
{
    /// <summary>
    /// Report: Chart of account listing.
    /// </summary>
    public class ChartOfAccountListing : XtraReport
    {
    }
}
