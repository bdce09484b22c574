/*
 * Computes the tax on CreditForeign and returns it as a positive credit, or 0 when it does not
 * apply.
 */
using PelriNo.BO;
using PelriNo.BO.Maint;

namespace PelriNo.Calculators.DetailCalculators
{
    public class TaxCreditCalculator : TaxAmountCalculator
    {
        public TaxCreditCalculator() : base("CreditForeign")
        {
        }

        public override object GetValue(object subject)
        {
            decimal amt = (decimal)base.GetValue(subject);

            // A negative tax is returned negated. A positive one is kept only when NoRecalcTax is
            // set; otherwise the result is 0.
            if (amt < 0)
                return -amt;
            else if (NoRecalcTax)
            {
                return amt;
            }
            else return 0;
        }
    }
}
