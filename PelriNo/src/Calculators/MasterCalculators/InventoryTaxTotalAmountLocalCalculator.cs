/*
 * Binds the shared inventory total calculator base to the TaxAmountLocal member.
 */
namespace PelriNo.Calculators.MasterCalculators {
    public class InventoryTaxTotalAmountLocalCalculator : InventoryTotalAmountCalculatorBase {
        public InventoryTaxTotalAmountLocalCalculator() : base("TaxAmountLocal") { }
    }
}
