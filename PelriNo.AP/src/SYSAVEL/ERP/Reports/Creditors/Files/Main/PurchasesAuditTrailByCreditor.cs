using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Purchases Audit Trail By Creditor": a report of PurchasesAuditTrailResults rows (SYSAVEL.ERP.Reports.Creditors.BO.PurchasesAuditTrailResults).
    /// </summary>
    public class PurchasesAuditTrailByCreditor : XtraReport
    {
    }
}
