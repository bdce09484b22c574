using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier credit notes of the period, printed as documents.
    /// </summary>
    public class APCNBatchReportFilter : CreditorPeriodReportFilter
    {
        public APCNBatchReportFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }

        protected override string SupplierCodeMember
        {
            get { return "Creditor.CompanyCode"; }
        }
    }
}
