/*
 * Binds the shared inventory total calculator base to the WVatAmount member.
 */
namespace PelriNo.Calculators.MasterCalculators {
    public class InventoryWVatTotalAmountCalculator : InventoryTotalAmountCalculatorBase {
        public InventoryWVatTotalAmountCalculator() : base("WVatAmount") { }
    }
}
