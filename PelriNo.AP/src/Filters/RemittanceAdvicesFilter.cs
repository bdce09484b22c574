using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Remittance advices: the payments to the suppliers in the period.
    /// </summary>
    public class RemittanceAdvicesFilter : CreditorPeriodReportFilter
    {
        public RemittanceAdvicesFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }
    }
}
