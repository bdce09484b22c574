using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.GL.Files.Main
{
    /// <summary>
    /// Report: Receipts and payments.
    /// </summary>
    public class ReceiptsAndPayments : XtraReport
    {
    }
}
