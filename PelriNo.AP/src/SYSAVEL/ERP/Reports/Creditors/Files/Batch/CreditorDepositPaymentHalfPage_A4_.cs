using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Deposit Payment - Half Page (A4)": a report of CreditorDeposits rows (PelriNo.BO.AP.CreditorDeposits).
    /// </summary>
    public class CreditorDepositPaymentHalfPage_A4_ : XtraReport
    {
    }
}
