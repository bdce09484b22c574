/*
 * On each commit of a bill's detail view, the bill's lines are walked from the highest Pos down
 * and their descriptions are gathered. Every line with a GL account receives its own description
 * plus those of the description-only lines that follow it. The handler is attached on activation
 * and removed on deactivation.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using PelriNo.BO.AP;
using System.Linq;
using PelriNo.BO.GL;
using PelriNo.BO.SharedPart;

namespace PelriNo.AP.Controllers
{
    public class BillDetailDescriptionController : ObjectViewController<DetailView, Bills>
    {
        public BillDetailDescriptionController()
        {
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            ObjectSpace.Committing += ObjectSpace_Committing;
        }

        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            var bill = View.CurrentObject as Bills;
            var detailCol = bill.Details;
            if (detailCol.Count > 0)
            {
                string deltailHoldStr = string.Empty;
                foreach (BillDetails item in detailCol.OrderByDescending(o => o.Pos))
                {
                    // A null Description skips the line without ending the current group, but an
                    // empty string is still appended.
                    if (item.Description == null)
                        continue;
                    else if (item.GLAccount == null)
                        deltailHoldStr = deltailHoldStr.Insert(0, ", " + item.Description);
                    else
                    {
                        // Example: A(GL) at Pos 1, B at 2, C at 3 gives ", C", then ", B, C", then
                        // "A, B, C" stored on A.
                        deltailHoldStr = deltailHoldStr.Insert(0, item.Description);
                        item.DetailDescriptionHolder = deltailHoldStr;
                        // Description-only lines that sit above the first GL line are collected
                        // but never stored.
                        deltailHoldStr = string.Empty;
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.Committing -= ObjectSpace_Committing;
            base.OnDeactivated();
        }
    }
}
