/*
 * Configures the shared inventory total calculator base for the Amount member and adds nothing
 * else.
 */
using PelriNo.Common;
using PelriNo.Interfaces;

namespace PelriNo.Calculators.MasterCalculators {
    public class InventoryTotalAmountCalculator : InventoryTotalAmountCalculatorBase {
        public InventoryTotalAmountCalculator() : base("Amount") { }
    }
}
