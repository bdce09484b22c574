using DevExpress.ExpressApp;

namespace PelriNo.AP.Filters
{
    /// <summary>
    /// Bills of the period, printed as documents.
    /// </summary>
    public class BillBatchReportFilter : CreditorPeriodReportFilter
    {
        public BillBatchReportFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }

        protected override string SupplierCodeMember
        {
            get { return "Creditor.CompanyCode"; }
        }
    }
}
