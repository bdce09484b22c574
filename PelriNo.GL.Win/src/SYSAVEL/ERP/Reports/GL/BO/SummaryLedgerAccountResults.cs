using DevExpress.ExpressApp.DC;

namespace SYSAVEL.ERP.Reports.GL.BO
{
    /// <summary>
    /// One GL account's line of the summary of the ledger.
    /// </summary>
    [DomainComponent]
    public class SummaryLedgerAccountResults
    {
        public string GLAccountCode { get; set; }
    }
}
