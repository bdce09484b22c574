using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Supplier debit notes of the period, printed as documents.
    /// </summary>
    public class APDNBatchReportFilter : CreditorPeriodReportFilter
    {
        public APDNBatchReportFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }

        protected override string SupplierCodeMember
        {
            get { return "Creditor.CompanyCode"; }
        }
    }
}
