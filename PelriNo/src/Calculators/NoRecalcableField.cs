/*
 * Names three tax fields, numbered 0 to 2.
 */
namespace PelriNo.Calculators
{
    public enum NoRecalcableField
    {
        #region Sales & Purchase
        TaxAmount,
        TaxDebit,
        TaxCredit,
        #endregion
    }
}
