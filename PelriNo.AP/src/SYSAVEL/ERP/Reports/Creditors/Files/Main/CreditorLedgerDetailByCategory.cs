using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Ledger Detail By Category": a report of CreditorLedgerMasterData rows (PelriNo.AP.BO.CreditorLedgerMasterData).
    /// </summary>
    public class CreditorLedgerDetailByCategory : XtraReport
    {
    }
}
