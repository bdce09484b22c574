/*
 * Totals each inventory detail line's DiscountAmountLocal onto the master through the inventory
 * sum base, with no rounding adjustment.
 */
using PelriNo.BO;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryTotalDiscountAmountLocalCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryTotalDiscountAmountLocalCalculator() : base(nameof(IInventoryDetailItem.DiscountAmountLocal))
        {
        }
    }
}
