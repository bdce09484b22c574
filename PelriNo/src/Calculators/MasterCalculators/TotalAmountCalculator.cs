/*
 * Totals each taxable account detail line's Amount onto the master through
 * TotalAmountCalculatorBase.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class TotalAmountCalculator : TotalAmountCalculatorBase
    {
        public TotalAmountCalculator() : base(nameof(ITaxableAccountDetailItem.Amount))
        {

        }
    }
}
