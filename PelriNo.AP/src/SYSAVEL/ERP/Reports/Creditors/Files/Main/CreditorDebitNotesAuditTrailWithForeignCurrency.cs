using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Creditor Debit Notes Audit Trail With Foreign Currency": a report of SupplierDNAuditTrailResults rows (SYSAVEL.ERP.Reports.Creditors.BO.SupplierDNAuditTrailResults).
    /// </summary>
    public class CreditorDebitNotesAuditTrailWithForeignCurrency : XtraReport
    {
    }
}
