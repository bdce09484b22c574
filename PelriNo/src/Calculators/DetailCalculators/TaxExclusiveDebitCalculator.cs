
/*
 * Derives the tax-exclusive debit from DebitForeign, removing TaxDebit for inclusive lines, with a
 * special branch for TaxDescription 24.
 */
namespace PelriNo.Calculators.DetailCalculators
{
    public class TaxExclusiveDebitCalculator : CurrencyCalculator
    {
        public TaxExclusiveDebitCalculator() : base(
        @"IIf(TaxCode.TaxDescription == 24 && TaxDebit = 30, DebitForeign - Round((DebitForeign * TaxRate / (1 + TaxRate)), 2),
          IIf(IsTaxInclusive, DebitForeign - TaxDebit, DebitForeign))")
        {
            
        }
    }
}
