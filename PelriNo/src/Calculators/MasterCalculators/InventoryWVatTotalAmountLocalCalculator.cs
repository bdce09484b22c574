/*
 * Binds the shared inventory total calculator base to the WVatAmountLocal member.
 */
namespace PelriNo.Calculators.MasterCalculators {
    public class InventoryWVatTotalAmountLocalCalculator : InventoryTotalAmountCalculatorBase {
        public InventoryWVatTotalAmountLocalCalculator() : base("WVatAmountLocal") { }
    }
}
