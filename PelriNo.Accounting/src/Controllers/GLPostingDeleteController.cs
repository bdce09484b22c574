/*
 * Removes general-ledger postings for every accounting document being deleted, just before a
 * nested view's object space commits. Because the work runs in Committing, GLPostingHelper.CleanUp
 * receives the object space that is about to be saved, together with each deleted document's Id.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using PelriNo.BO;
using PelriNo.Helpers;
using System.ComponentModel;

namespace PelriNo.Accounting.Controllers
{
        public class GLPostingDeleteController : ViewController
        {

            public GLPostingDeleteController()
            {
                TargetViewNesting = Nesting.Nested;
            }
            protected override void OnDeactivated()
            {
                base.OnDeactivated();
                ObjectSpace.Committing -= new EventHandler<CancelEventArgs>(ObjectSpace_Committing);
            }
            protected override void OnActivated()
            {
                base.OnActivated();
                 ObjectSpace.Committing += new EventHandler<CancelEventArgs>(ObjectSpace_Committing);
            }

            void ObjectSpace_Committing(object sender, CancelEventArgs e)
            {
                DevExpress.ExpressApp.IObjectSpace os = (DevExpress.ExpressApp.IObjectSpace)sender;               
                // ToArray takes a snapshot of the pending deletions first, so the loop is not
                // enumerating the object space's deletion list while CleanUp works on that same
                // object space.
                foreach (var item in os.GetObjectsToDelete(false).OfType<PelriNo.BO.IAccountDoc>().ToArray())
                {
                     GLPostingHelper.CleanUp(os,item.Id);
                }                
            }
            
        }

    }
