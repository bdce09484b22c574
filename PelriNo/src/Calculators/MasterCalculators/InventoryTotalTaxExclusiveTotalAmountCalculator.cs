/*
 * Sets the TaxExclusiveAmount total through the shared base, then makes the lines' stored
 * tax-exclusive amounts agree with a recomputed figure. A line counts when its stock is set and
 * not bundled, it has no item type code, and its TaxExclusiveAmount is nonzero. The recomputed
 * figure is the gross sum minus the tax sum rounded to two places. The gross sum takes SubAmount
 * for a tax-inclusive line and SubAmount plus TaxAmount otherwise. Any gap goes onto the counted
 * line with the highest Pos and is recorded in its TaxExclusiveAmtDiscrepancy.
 */
using PelriNo.Common;
using PelriNo.Interfaces;
using System.Linq;
using System;
using PelriNo.BO;
using DevExpress.Xpo;

namespace PelriNo.Calculators.MasterCalculators 
{
    public class InventoryTotalTaxExclusiveTotalAmountCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryTotalTaxExclusiveTotalAmountCalculator() : base("TaxExclusiveAmount") { }

        protected override void SetValue(object subject, object value)
        {
            base.SetValue(subject, value);

            if (subject is IMasterObject)
            {
                var lastOrderedDetail = (subject as IMasterObject).DetailsCollection.Cast<IInventoryDetailItem>()
                    .Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.TaxExclusiveAmount != 0)
                    .OrderByDescending(o => o.Pos)
                    .FirstOrDefault();
                // The target line must implement both IAmountLocalAdjustment and
                // ITaxExclusiveDtlAmtDiscrepancy, or nothing is changed.
                if (lastOrderedDetail != null && lastOrderedDetail is IAmountLocalAdjustment && lastOrderedDetail is ITaxExclusiveDtlAmtDiscrepancy)
                {
                    var beforeSum = 0M;
                    var afterSum = 0M;
                    beforeSum = (subject as IMasterObject).DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.TaxExclusiveAmount != 0).Sum(o => o.TaxExclusiveAmount);
                    var taxSum = Math.Round((subject as IMasterObject).DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.TaxExclusiveAmount != 0).Sum(o => o.TaxAmount), 2, MidpointRounding.AwayFromZero);
                    // A tax-inclusive line's SubAmount already holds its tax, so tax is added only
                    // for the other lines.
                    var subSum = (subject as IMasterObject).DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.TaxExclusiveAmount != 0).Sum(o => o.IsTaxInclusive ? o.SubAmount : o.SubAmount + o.TaxAmount);
                    afterSum = Math.Round(subSum - taxSum, 2, MidpointRounding.AwayFromZero);
                    (lastOrderedDetail as ITaxExclusiveDtlAmtDiscrepancy).TaxExclusiveAmtDiscrepancy = 0;
                    if (beforeSum != 0 && afterSum != 0)
                    {
                        if (beforeSum != afterSum)
                        {
                            // For example, a gross of 100.00 and tax of 10.71 give 89.29. A stored
                            // sum of 89.30 then yields a discrepancy of 0.01, which is recorded
                            // and taken off the last line's TaxExclusiveAmount.
                            var discrepancy = beforeSum - afterSum;
                            (lastOrderedDetail as ITaxExclusiveDtlAmtDiscrepancy).TaxExclusiveAmtDiscrepancy = discrepancy;
                            (lastOrderedDetail as XPBaseObject).SetMemberValue("TaxExclusiveAmount", lastOrderedDetail.TaxExclusiveAmount - discrepancy);
                        }
                    }
                }

            }
        }
    }
}
