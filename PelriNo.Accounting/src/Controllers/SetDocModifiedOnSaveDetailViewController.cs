/*
 * For root detail views of IDocBase, marks the current object as modified each time the Save
 * action starts, so the document is committed as changed even when the user edited nothing.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using System.ComponentModel;

namespace PelriNo.Accounting.Controllers
{
    using PelriNo.BO;
    public class SetDocModifiedOnSaveDetailViewController : ObjectViewController<DetailView, IDocBase>
    {
        public SetDocModifiedOnSaveDetailViewController()
        : base()
        {
            TargetViewNesting = Nesting.Root;
        }

        /// <summary>
        /// Looked up on the frame at each use; it can be null when the frame has no
        /// ModificationsController.
        /// </summary>
        private ModificationsController ModificationsController
        {
            get
            {
                return Frame.GetController<ModificationsController>();
            }
        }

        protected override void OnDeactivated()
        {
            if (ModificationsController != null)
            {
                ModificationsController.SaveAction.Executing -= SaveAction_Executing;
            }
        }

        protected override void OnActivated()
        {
            if (ModificationsController != null)
            {
                ModificationsController.SaveAction.Executing += SaveAction_Executing;
            }
        }

        private void SaveAction_Executing(object sender, CancelEventArgs e)
        {
            // Runs before the save itself, so the object is already marked when the commit
            // happens.
            if (View != null && View.CurrentObject != null)
                ObjectSpace.SetModified(View.CurrentObject);
        }
    }
}
