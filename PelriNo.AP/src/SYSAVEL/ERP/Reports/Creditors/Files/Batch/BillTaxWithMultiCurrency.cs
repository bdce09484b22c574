using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Tax Bill With Multi Currency": a report of Bills rows (PelriNo.BO.AP.Bills).
    /// </summary>
    public class BillTaxWithMultiCurrency : XtraReport
    {
    }
}
