using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Tax Invoice (Self Billed)": a report of Bills rows (PelriNo.BO.AP.Bills).
    /// </summary>
    public class SelfBilledInvoice : XtraReport
    {
    }
}
