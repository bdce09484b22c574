using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Outstanding Bills by Purchaser by Creditor": a report of OutstandingBillsResult rows (SYSAVEL.ERP.Reports.Creditors.BO.OutstandingBillsResult).
    /// </summary>
    public class OutstandingBillsByPurchaserByCreditor : XtraReport
    {
    }
}
