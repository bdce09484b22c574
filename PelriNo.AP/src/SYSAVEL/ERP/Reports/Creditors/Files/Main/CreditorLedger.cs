using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// CreditorLedger: a report of CreditorLedgerResult rows (SYSAVEL.ERP.Reports.Creditors.BO.CreditorLedgerResult).
    /// </summary>
    public class CreditorLedger : XtraReport
    {
    }
}
