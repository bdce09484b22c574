/*
 * Before a credit note shown in a detail view is saved, walks its detail lines and gives each line
 * that has a GL account a combined description. The description is made of that line's own text
 * followed by the texts of the account-less lines after it.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using PelriNo.BO.AP;
using System.Linq;

namespace PelriNo.AP.Controllers
{
    public class APCNDetailDescriptionController : ObjectViewController<DetailView, APCN>
    {
        public APCNDetailDescriptionController()
        {
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            ObjectSpace.Committing += ObjectSpace_Committing;
        }

        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            var creditNote = View.CurrentObject as APCN;
            var detailCol = creditNote.Details;
            if (detailCol.Count > 0)
            {
                string deltailHoldStr = string.Empty;
                // Lines are visited from the highest Pos down, so text from account-less lines is
                // prepended until a GL line takes it. For example, Pos1 Rent (GL), Pos2 May and
                // Pos3 June give Rent, May, June on Pos1. Account-less lines positioned before the
                // first GL line are dropped.
                foreach (APCNDetails item in detailCol.OrderByDescending(o => o.Pos))
                {
                    if (item.Description == null)
                        continue;
                    else if (item.GLAccount == null)
                        deltailHoldStr = deltailHoldStr.Insert(0, ", " + item.Description);
                    else
                    {
                        deltailHoldStr = deltailHoldStr.Insert(0, item.Description);
                        item.DetailDescriptionHolder = deltailHoldStr;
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
