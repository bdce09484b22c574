using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.MultiPayment;
using PelriNo.Common;

namespace PelriNo.Calculators.MasterCalculators
{
    /// <summary>
    /// Sums payment line amounts from MultiPayments, passing string.Empty as the second base
    /// argument.
    /// </summary>
    public class TotalCashAmountCalculator : SumCalculator
    {
        public TotalCashAmountCalculator() : base(nameof(IPaymentMethod.Amount), string.Empty)
        {

        }
        /// <summary>
        /// The member is found by name, so a type without MultiPayments gets null back.
        /// </summary>
        protected override IMemberInfo GetSumCollectionMember()
        {
            var sumMember = TypeInfo.FindMember(nameof(ISupportMultiPayment.MultiPayments));
            return sumMember;
        }
    }
}
