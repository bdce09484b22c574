/*
 * Binds the shared inventory total calculator base to the WTaxAmountLocal member.
 */
namespace PelriNo.Calculators.MasterCalculators {
    public class InventoryWTaxTotalAmountLocalCalculator : InventoryTotalAmountCalculatorBase {
        public InventoryWTaxTotalAmountLocalCalculator() : base("WTaxAmountLocal") { }
    }
}
