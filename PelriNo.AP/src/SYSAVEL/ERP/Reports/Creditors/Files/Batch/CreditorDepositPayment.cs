using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Batch
{
    /// <summary>
    /// "Deposit Payment": a report of CreditorDeposits rows (PelriNo.BO.AP.CreditorDeposits).
    /// </summary>
    public class CreditorDepositPayment : XtraReport
    {
    }
}
