using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier deposits of the period, printed as documents.
    /// </summary>
    public class CreditorDepositFilter : CreditorPeriodReportFilter
    {
        public CreditorDepositFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }

        protected override string SupplierCodeMember
        {
            get { return "Creditor.CompanyCode"; }
        }
    }
}
