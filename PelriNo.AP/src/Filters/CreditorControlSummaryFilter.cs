using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Creditor control summary: one row per supplier for the period from DateFrom to DateTo.
    /// </summary>
    public class CreditorControlSummaryFilter : CreditorPeriodReportFilter
    {
        public CreditorControlSummaryFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }

        protected override string DateMember
        {
            get { return null; }
        }
    }
}
