/*
 * Totals inventory lines' ServiceAmountLocal onto the master, then, on a multi-currency master,
 * corrects one line for conversion drift. Only lines whose TaxCode has TaxDescription SVTD are
 * examined, and the drift is measured on NetAmountLocal against NetAmount times CurrencyRate
 * rounded to 2 places. The highest-Pos such line then gets its ServiceAmountLocal set to its own
 * NetAmountLocal less that difference.
 */
using System;
using System.Linq;
using PelriNo.BO;
using DevExpress.Xpo;
using PelriNo.Interfaces;
using PelriNo.Common;

namespace PelriNo.Calculators.MasterCalculators
{
    public class InventoryTotalServiceAmountLocalCalculator : InventoryTotalAmountCalculatorBase
    {
        public InventoryTotalServiceAmountLocalCalculator() : base(nameof(IInventoryDetailItem.ServiceAmountLocal))
        {
        }

        protected override void SetValue(object subject, object value)
        {
            base.SetValue(subject, value);
            if (subject is IMultiCurrency mcsubject && subject is IMasterObject mstsubject)
            {
                var rate = mcsubject.CurrencyRate;
                // At a rate of exactly 1, no adjustment is attempted.
                if (rate != 1)
                {
                    // Qualifying lines have a non-bundled stock with a null ItemTypeCode, a
                    // nonzero NetAmountLocal and a non-null SVTD TaxCode; the adjusted line must
                    // also implement IAmountLocalAdjustment.
                    var item = mstsubject.DetailsCollection.Cast<IInventoryDetailItem>()
                        .Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.NetAmountLocal != 0 && o.TaxCode != null && o.TaxCode.TaxDescription == TaxDescription.SVTD).OrderByDescending(o => o.Pos).FirstOrDefault();
                    if (item != null && item is IAmountLocalAdjustment)
                    {
                        decimal totalDetail = 0;
                        decimal totalDetailAdjusted = 0;
                        totalDetail = mstsubject.DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.NetAmountLocal != 0 && o.TaxCode != null && o.TaxCode.TaxDescription == TaxDescription.SVTD).Sum(o => o.NetAmountLocal);
                        totalDetailAdjusted = mstsubject.DetailsCollection.Cast<IInventoryDetailItem>().Where(o => o.Stock != null && !o.Stock.IsBundled && o.Stock.ItemTypeCode == null && o.NetAmountLocal != 0 && o.TaxCode != null && o.TaxCode.TaxDescription == TaxDescription.SVTD).Sum(o => AdjustmentHelper.RoundUp(o.NetAmount * rate, 2, MidpointRounding.AwayFromZero));

                        // If either sum is zero, nothing is changed.
                        if (totalDetail != 0 && totalDetailAdjusted != 0)
                        {
                            if (!object.Equals(totalDetail, totalDetailAdjusted))
                            {
                                // Example: NetAmountLocal sums to 80.05 and the recomputed total
                                // is 80.00, so diff is 0.05; a last line with NetAmountLocal 40.00
                                // gets ServiceAmountLocal 39.95.
                                decimal diff = totalDetail - totalDetailAdjusted;
                                (item as XPBaseObject).SetMemberValue(nameof(IInventoryDetailItem.ServiceAmountLocal), item.NetAmountLocal - diff);
                            }
                        }
                    }
                }
            }
        }
    }
}
