/*
 * Totals each taxable account detail line's SubAmount onto the master through
 * TotalAmountCalculatorBase.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class SubtotalAmountCalculator : TotalAmountCalculatorBase
    {
        public SubtotalAmountCalculator() : base(nameof(ITaxableAccountDetailItem.SubAmount))
        {
        }
    }
}
