using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Bills": a report of Bills rows (PelriNo.BO.AP.Bills).
    /// </summary>
    public class Bill : XtraReport
    {
    }
}
