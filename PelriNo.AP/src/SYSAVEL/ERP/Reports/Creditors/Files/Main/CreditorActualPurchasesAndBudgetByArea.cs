using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Creditor Purchases and Budget By Area": a report of CreditorPurchasesAndBudgetResult rows (SYSAVEL.ERP.Reports.Creditors.BO.CreditorPurchasesAndBudgetResult).
    /// </summary>
    public class CreditorActualPurchasesAndBudgetByArea : XtraReport
    {
    }
}
