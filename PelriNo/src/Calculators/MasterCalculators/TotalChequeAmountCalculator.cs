/*
 * The filter matches the MethodCode of each payment's PaymentMethodMaintenance, so lines with any
 * other code add nothing to the total.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.MultiPayment;
using PelriNo.Common;

namespace PelriNo.Calculators.MasterCalculators
{
    /// <summary>
    /// Sums the MultiPayments lines whose payment method is Cheque.
    /// </summary>
    public class TotalChequeAmountCalculator : SumCalculator
    {
        public TotalChequeAmountCalculator() : base(nameof(IPaymentMethod.Amount), "[PaymentMethodMaintenance.MethodCode] = 'Cheque'")
        {

        }
        /// <summary>
        /// The collection is located by the MultiPayments member name, so the master type must
        /// expose a member with that name.
        /// </summary>
        protected override IMemberInfo GetSumCollectionMember()
        {
            var sumMember = TypeInfo.FindMember(nameof(ISupportMultiPayment.MultiPayments));
            return sumMember;
        }
    }
}
