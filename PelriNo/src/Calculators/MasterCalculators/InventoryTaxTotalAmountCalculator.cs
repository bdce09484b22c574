/*
 * Binds the shared inventory total calculator base to the TaxAmount member.
 */
namespace PelriNo.Calculators.MasterCalculators {
    public class InventoryTaxTotalAmountCalculator : InventoryTotalAmountCalculatorBase {
        public InventoryTaxTotalAmountCalculator() : base("TaxAmount") { }
    }
}
