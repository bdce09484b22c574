using DevExpress.ExpressApp.DC;

namespace SYSAVEL.ERP.Reports.GL.BO
{
    /// <summary>
    /// One GL account's line of the trial balance.
    /// </summary>
    [DomainComponent]
    public class TrialBalanceResults
    {
        public string GLAccountCode { get; set; }
    }
}
