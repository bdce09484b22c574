
/*
 * Derives the tax-exclusive credit from CreditForeign, removing TaxCredit for inclusive lines,
 * with a special branch for TaxDescription 24.
 */
namespace PelriNo.Calculators.DetailCalculators
{
    public class TaxExclusiveCreditCalculator : CurrencyCalculator
    {
        public TaxExclusiveCreditCalculator()
            : base(
            @"IIf(TaxCode.TaxDescription == 24 && TaxCredit = 30, CreditForeign - Round((CreditForeign * TaxRate / (1 + TaxRate)), 2),
          IIf(IsTaxInclusive, CreditForeign - TaxCredit, CreditForeign))")
        {
        }
    }
}
