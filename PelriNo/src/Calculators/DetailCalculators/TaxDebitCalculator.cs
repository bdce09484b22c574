/*
 * Computes the tax on DebitForeign and keeps only positive results as the debit tax.
 */
using PelriNo.BO;
using PelriNo.BO.Maint;

namespace PelriNo.Calculators.DetailCalculators
{
    public class TaxDebitCalculator : TaxAmountCalculator
    {
        public TaxDebitCalculator() : base("DebitForeign")
        {
        }

        public override object GetValue(object subject)
        {
            decimal amt = (decimal)base.GetValue(subject);

            // Zero or negative results become 0.
            if (amt > 0)
                return amt;
            else return 0;
        }
    }
}
