/*
 * Binds the shared inventory total calculator base to the WTaxAmount member.
 */
namespace PelriNo.Calculators.MasterCalculators {
    public class InventoryWTaxTotalAmountCalculator : InventoryTotalAmountCalculatorBase {
        public InventoryWTaxTotalAmountCalculator() : base("WTaxAmount") { }
    }
}
