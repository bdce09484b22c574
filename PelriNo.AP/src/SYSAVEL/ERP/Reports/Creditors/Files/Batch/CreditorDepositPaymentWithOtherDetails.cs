using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Deposit Payment with Other Details": a report of CreditorDeposits rows (PelriNo.BO.AP.CreditorDeposits).
    /// </summary>
    public class CreditorDepositPaymentWithOtherDetails : XtraReport
    {
    }
}
