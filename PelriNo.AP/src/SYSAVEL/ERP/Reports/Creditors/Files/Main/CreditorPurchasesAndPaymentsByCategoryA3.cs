using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Creditor Purchases and Payments By Category A3": a report of CreditorPurchaseAndPaymentsResults rows (PelriNo.AP.BO.CreditorPurchaseAndPaymentsResults).
    /// </summary>
    public class CreditorPurchasesAndPaymentsByCategoryA3 : XtraReport
    {
    }
}
