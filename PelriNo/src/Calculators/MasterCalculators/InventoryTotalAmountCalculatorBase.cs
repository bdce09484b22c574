/*
 * Shared base for inventory totals: it passes the summed field with a filter that drops lines
 * whose stock ItemTypeCode is 'T' or which are bundled.
 */
using DevExpress.ExpressApp.DC;
using PelriNo.BO;
using System.Linq;

namespace PelriNo.Calculators.MasterCalculators
{
    public abstract class InventoryTotalAmountCalculatorBase : SumCalculator
    {
        protected InventoryTotalAmountCalculatorBase(string sumField) : base(sumField, "Stock.ItemTypeCode != 'T' And IsBundled != True")
        {

        }

        protected override IMemberInfo GetSumCollectionMember()
        {
            // Takes the first list member whose element type implements IInventoryDetailItem; if
            // none exists, null is returned.
            var member = TypeInfo.Members.Where(o => o.IsList && typeof(IInventoryDetailItem).IsAssignableFrom(o.ListElementType)).FirstOrDefault();
            return member;
        }
    }
}
