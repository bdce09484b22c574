/*
 * Selects payments dated from DateFrom to DateTo for the supplier range, reading each supplier
 * code through the payment's Creditor.
 */
using DevExpress.ExpressApp;
using PelriNo.AP.Filters;

namespace PelriNo.GL.Filters
{
    /// <summary>
    /// Payments of the period, printed as vouchers.
    /// </summary>
    public class PaymentVoucherFilter : CreditorPeriodReportFilter
    {
        public PaymentVoucherFilter(IObjectSpaceProvider objectSpaceProvider)
            : base(objectSpaceProvider)
        {
        }

        /// <summary>
        /// The base default, CompanyCode, would look for the code on the payment row itself.
        /// </summary>
        protected override string SupplierCodeMember
        {
            get { return "Creditor.CompanyCode"; }
        }
    }
}
