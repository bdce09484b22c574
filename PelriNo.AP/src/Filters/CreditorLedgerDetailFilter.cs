using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier ledger detail: the suppliers, with their entries of the period.
    /// </summary>
    public class CreditorLedgerDetailFilter : CreditorPeriodReportFilter
    {
        public CreditorLedgerDetailFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }

        protected override string DateMember
        {
            get { return null; }
        }
    }
}
