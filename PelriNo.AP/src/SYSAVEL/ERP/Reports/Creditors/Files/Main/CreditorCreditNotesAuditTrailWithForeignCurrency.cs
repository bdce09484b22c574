using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Creditor Credit Notes Audit Trail With Foreign Currency": a report of SupplierCNAuditTrailResults rows (SYSAVEL.ERP.Reports.Creditors.BO.SupplierCNAuditTrailResults).
    /// </summary>
    public class CreditorCreditNotesAuditTrailWithForeignCurrency : XtraReport
    {
    }
}
