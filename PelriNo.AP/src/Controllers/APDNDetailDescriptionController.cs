/*
 * Before the object space commits, walks the detail lines of the debit note in the detail view
 * from the highest Pos down. For each line that has a GL account, it builds a text from its own
 * description and the descriptions of the later lines that have no account, and stores that text
 * in the line's DetailDescriptionHolder. The handler is attached on activation and detached on
 * deactivation.
 */
using System;
using System.Linq;
using PelriNo.BO.GL;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using System.Xml.Serialization;
using System.ComponentModel;
using PelriNo.Base;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.Data.Filtering;
using PelriNo.BO.Maint;
using DevExpress.ExpressApp.Model;
using PelriNo.BO.SharedPart;
using DevExpress.ExpressApp.Xpo;
using DevExpress.XtraEditors;
using PelriNo.BO.AP;

namespace PelriNo.AP.Controllers
{
    public class APDNDetailDescriptionController : ObjectViewController<DetailView, APDN>
    {
        public APDNDetailDescriptionController()
        {

        }


        protected override void OnActivated()
        {
            base.OnActivated();
            ObjectSpace.Committing += ObjectSpace_Committing;
        }

        private void ObjectSpace_Committing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XPCollection<APDNDetails> details = (View.CurrentObject as APDN).Details;
            if (details.Count > 0)
            {
                string detailDescription = String.Empty;
                // Example: Pos 1 "Freight" with an account, then Pos 2 "Jan" and Pos 3 "Feb"
                // without one. Pos 3 gives ", Feb", Pos 2 gives ", Jan, Feb", and Pos 1 stores
                // "Freight, Jan, Feb" and resets the text.
                foreach (APDNDetails detail in details.OrderByDescending(o => o.Pos))
                {
                    // A line with no description adds nothing and stores nothing, even if it has
                    // an account, so the text it would have collected flows up to the next account
                    // line above.
                    if (detail.Description == null) continue;

                    if (detail.GLAccount == null)
                        detailDescription = detailDescription.Insert(0, ", " + detail.Description);
                    else
                    {
                        detailDescription = detailDescription.Insert(0, detail.Description);
                        detail.DetailDescriptionHolder = detailDescription;
                        detailDescription = String.Empty;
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
