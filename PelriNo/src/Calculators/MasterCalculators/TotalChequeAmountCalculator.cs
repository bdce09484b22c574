using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.MultiPayment;
using PelriNo.Common;

namespace PelriNo.Calculators.MasterCalculators
{
    /// <summary>
    /// Uses the same MultiPayments sum as the cash total, passing string.Empty as the second base
    /// argument.
    /// </summary>
    public class TotalChequeAmountCalculator : SumCalculator
    {
        public TotalChequeAmountCalculator() : base(nameof(IPaymentMethod.Amount), string.Empty)
        {

        }
        /// <summary>
        /// The member is looked up by name, and null comes back if the type has no MultiPayments.
        /// </summary>
        protected override IMemberInfo GetSumCollectionMember()
        {
            var sumMember = TypeInfo.FindMember(nameof(ISupportMultiPayment.MultiPayments));
            return sumMember;
        }
    }
}
