using DevExpress.XtraReports.UI;

namespace SYSAVEL.ERP.Reports.Creditors.Files.Main
{
    /// <summary>
    /// "Supplier Ledger Detail By Area": a report of CreditorLedgerMasterData rows (PelriNo.AP.BO.CreditorLedgerMasterData).
    /// </summary>
    public class CreditorLedgerDetailByArea : XtraReport
    {
    }
}
