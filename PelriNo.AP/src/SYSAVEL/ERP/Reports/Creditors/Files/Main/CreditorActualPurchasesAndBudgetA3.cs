using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Creditor Purchases and Budget A3": a report of CreditorPurchasesAndBudgetResult rows (SYSAVEL.ERP.Reports.Creditors.BO.CreditorPurchasesAndBudgetResult).
    /// </summary>
    public class CreditorActualPurchasesAndBudgetA3 : XtraReport
    {
    }
}
