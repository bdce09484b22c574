using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Deposit Payment - Half Page (Letter)": a report of CreditorDeposits rows (PelriNo.BO.AP.CreditorDeposits).
    /// </summary>
    public class CreditorDepositPaymentHalfPage_Letter_ : XtraReport
    {
    }
}
