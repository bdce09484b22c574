using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Creditor Credit Notes Audit Trail": a report of SupplierCNAuditTrailResults rows (SYSAVEL.ERP.Reports.Creditors.BO.SupplierCNAuditTrailResults).
    /// </summary>
    public class CreditorCreditNotesAuditTrail : XtraReport
    {
    }
}
