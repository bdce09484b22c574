/*
 * Before a document goes ahead, checks its detail lines for the ImportedServices tax class and
 * asks whether to post the imported-service journal entry. It records the answer in
 * IsImportedServicePosted, and Cancel stops the operation through e.Cancel.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Win.Core;
using PelriNo.BO.AP;
using PelriNo.Common;
using PelriNo.GST.Controllers;
using PelriNo.Interfaces;

namespace PelriNo.GST.Win.Controllers
{
    public class WinImportedServicePostingViewController : ImportedServicePostingViewController
    {
        protected override void ValidatingImportedServices(CancelEventArgs e)
        {
            if (View.CurrentObject is IImportedService svcPosting)
            {
                // With no such lines, the flag is cleared without asking.
                int icount = svcPosting.DetailItems.Where(o => o.TaxClass == TaxClass.ImportedServices).Count();
                if (icount > 0)
                {
                    if (View.CurrentObject is IKnockoffObject obj)
                    {
                        // If any APMatchedData pays for this document's knockoff reference, the
                        // method returns without asking and leaves the flag unchanged.
                        var matches = ObjectSpace.GetObjects<APMatchedData>(new BinaryOperator(nameof(APMatchedData.PayForId), obj.KnockoffRefId)).Count();
                        if (matches > 0)
                            return;
                    }

                    // Yes sets the flag, No clears it, and Cancel sets e.Cancel and leaves the
                    // flag unchanged.
                    var result = Messaging.DefaultMessaging.Show("Transaction consists imported service item(s). Do you want to post the journal entry for imported service within this transaction?", "Confirm", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        svcPosting.IsImportedServicePosted = true;
                    }
                    else if (result == DialogResult.No)
                    {
                        svcPosting.IsImportedServicePosted = false;
                    }
                    else
                        e.Cancel = true;
                }
                else
                    svcPosting.IsImportedServicePosted = false;
            }
        }
    }
}
