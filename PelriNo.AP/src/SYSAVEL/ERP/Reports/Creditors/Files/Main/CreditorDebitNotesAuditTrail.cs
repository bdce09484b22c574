using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Creditor Debit Notes Audit Trail": a report of SupplierDNAuditTrailResults rows (SYSAVEL.ERP.Reports.Creditors.BO.SupplierDNAuditTrailResults).
    /// </summary>
    public class CreditorDebitNotesAuditTrail : XtraReport
    {
    }
}
