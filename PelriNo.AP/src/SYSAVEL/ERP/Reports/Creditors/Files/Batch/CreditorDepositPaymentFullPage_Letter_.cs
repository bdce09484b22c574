using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Deposit Payment - Full Page (Letter)": a report of CreditorDeposits rows (PelriNo.BO.AP.CreditorDeposits).
    /// </summary>
    public class CreditorDepositPaymentFullPage_Letter_ : XtraReport
    {
    }
}
