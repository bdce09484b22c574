/*
 * Derives a line's tax-exclusive amount from SubAmount, TaxAmount and MSUnitCost by the expression
 * below. Stores it less any amount discrepancy the line reports.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.DetailCalculators
{
    public class TaxExclusiveAmountCalculator : CurrencyCalculator
    {
        /// <summary>
        /// Branches are tested in order. When TaxDescription is 24 and TaxExclusiveAmount exceeds
        /// 500, the 2-place inclusive tax is removed from SubAmount. When TaxClass is 7, the result
        /// is SubAmount − MSUnitCost − TaxAmount, floored at 0. Otherwise an inclusive line gives
        /// SubAmount − TaxAmount and an exclusive one gives SubAmount.
        /// </summary>
        public TaxExclusiveAmountCalculator() : base(
        @"IIf(TaxCode.TaxDescription == 24 && TaxExclusiveAmount > 500, SubAmount - Round((SubAmount * TaxRate / (1 + TaxRate)), 2),
          Iif(TaxCode.TaxClass == 7, 
            Iif(SubAmount - MSUnitCost - TaxAmount < 0, 0, 
                SubAmount - MSUnitCost - TaxAmount), 
            IIf(IsTaxInclusive, SubAmount - TaxAmount, SubAmount)))")
        {
            
        }

        protected override void SetValue(object subject, object value)
        {
            decimal v = (decimal)value;

            // amount discrep
            var m = subject as ITaxExclusiveDtlAmtDiscrepancy;

            // Subtracts the line's discrepancy only when it is nonzero: a computed 100 with a
            // discrepancy of 0.01 is stored as 99.99.
            if( m != null && m.TaxExclusiveAmtDiscrepancy != 0)
                v -= m.TaxExclusiveAmtDiscrepancy;

            base.SetValue(subject, v);
        }

        



    }
}
