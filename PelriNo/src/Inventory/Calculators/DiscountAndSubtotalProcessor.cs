/*
 * Passes a document's detail lines whose stock item type code is "T" to the subtotal calculator
 * and those with code "D" to the discount calculator; other lines are ignored.
 */
using PelriNo.BO;
using PelriNo.Common.Calculators;
using System.Linq;

namespace PelriNo.Inventory.Calculators
{
    public class DiscountAndSubtotalProcessor
    {
        public void ProcessDiscountAndSubtotal(IInventoryDoc doc, SubtotalCalculator subtotalCalc, DiscountCalculator discCalc)
        {
            // Lines without stock are filtered out first, and sorting by Pos makes the calculators
            // run in document order. A null calculator just skips its kind of line.
            var detailDiscOrSubtotalItems = doc.DetailItems.Where(o => o.Stock != null && (o.Stock.ItemTypeCode == "T" || o.Stock.ItemTypeCode == "D")).OrderBy(o => o.Pos).ToArray();
            if (detailDiscOrSubtotalItems.Length == 0) return;
            foreach (var item in detailDiscOrSubtotalItems)
            {
                var itemTypeCode = item.Stock.ItemTypeCode;
                if (itemTypeCode == "T")
                {
                    if (subtotalCalc != null)
                        subtotalCalc.Calculate(item);
                }
                else if (itemTypeCode == "D")
                {
                    if (discCalc != null)
                        discCalc.Calculate(item);
                }
            }
        }
    }
}
