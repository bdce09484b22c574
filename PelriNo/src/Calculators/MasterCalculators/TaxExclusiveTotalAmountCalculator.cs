/*
 * Totals each taxable account detail line's TaxExclusiveAmount onto the master through
 * TotalAmountCalculatorBase.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class TaxExclusiveTotalAmountCalculator : TotalAmountCalculatorBase
    {
        public TaxExclusiveTotalAmountCalculator() : base(nameof(ITaxableAccountDetailItem.TaxExclusiveAmount))
        {

        }
    }
}
