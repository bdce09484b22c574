using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Creditor Purchases and Payments By Purchaser": a report of CreditorPurchaseAndPaymentsResults rows (PelriNo.AP.BO.CreditorPurchaseAndPaymentsResults).
    /// </summary>
    public class CreditorPurchasesAndPaymentsByPurchaser : XtraReport
    {
    }
}
