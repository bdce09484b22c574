/*
 * Before a root detail view of a foreign-currency document saves, evens out local rounding between
 * the header total and the line totals. It clears each line's LocalOneCentsDiff and sums the
 * lines' local net amounts. It compares that sum with the rounded foreign total times the rate,
 * and stores any gap on the last line that has a GL account.
 */
using DevExpress.ExpressApp;
using System.Linq;
using System.ComponentModel;
using PelriNo.BO;
using PelriNo.Interfaces;
using PelriNo.Common;
using System;

namespace PelriNo.Accounting.Controllers
{
    public class DocAdjustOneCentsDiffViewController : ObjectViewController<DetailView, ISupportOneCentsDiff>
    {

        public DocAdjustOneCentsDiffViewController()
            : base()
        {
            // Runs for root views only; nested detail views are left alone.
            TargetViewNesting = Nesting.Root;
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.Committing -= ObjectSpace_Committing;
        }

        protected override void OnActivated()
        {
            ObjectSpace.Committing += ObjectSpace_Committing;
        }

        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            var doc = ViewCurrentObject;
            if (doc != null)
            {
                var inventory = default(IInventoryDoc);
                var docNetTotalAmountLocal = 0.0M;
                // At a rate of exactly 1 nothing is touched, including any differences already
                // stored on lines.
                if (doc.CurrencyRate != 1M)
                {
                    // Special Handling

                    // 1. Clear out all Local One Cents Diff
                    var allDetails = ViewCurrentObject.DetailsCollection.Cast<ITaxableAccountDetailItem>();
                    // Resetting first means only this save's difference ends up on a line.
                    foreach (var item in allDetails)
                        item.LocalOneCentsDiff = 0M;

                    // 2. Get Header Local Net Total Amount
                    var headerNetTotalAmountLocal = default(decimal);
                    if (ViewCurrentObject is IInventoryDoc)
                    {
                        inventory = (ViewCurrentObject as IInventoryDoc);
                        // Lines whose stock ItemTypeCode is T are left out; a line with no stock
                        // still counts, since null is not T.
                        headerNetTotalAmountLocal = inventory.DetailItems.Where(o => o.Stock?.ItemTypeCode != "T").Sum(o => o.NetAmountLocal);
                    }
                    else
                        headerNetTotalAmountLocal = allDetails.Sum(o => o.NetAmountLocal);


                    //4. Find total to rounding locally, with rounding settings.
                    docNetTotalAmountLocal = AdjustmentHelper.RoundUp(doc.NetTotalAmount * doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);

                    //5. Correct difference if exist
                    if (docNetTotalAmountLocal != headerNetTotalAmountLocal)
                    {
                        // E.g. a rounded total of 412.35 against lines summing to 412.34 gives
                        // 0.01; lines summing to 412.37 give -0.02.
                        var oneCentsDiff = docNetTotalAmountLocal - headerNetTotalAmountLocal;
                        // Handling all different currency getting different rounding
                        // adjust at the last line item with gl account
                        var lastDetail = allDetails.Where(o => o.GLAccount != null).OrderByDescending(o => o.Pos).FirstOrDefault();
                        // The line with the highest Pos among lines that have a GL account; if no
                        // line has one, the gap is not stored.
                        if (lastDetail != null)
                            lastDetail.LocalOneCentsDiff = oneCentsDiff;
                    }
                }
            }

        }
    }
}
