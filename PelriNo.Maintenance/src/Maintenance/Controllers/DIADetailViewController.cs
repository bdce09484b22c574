/*
 * Keeps a DefaultInterfaceAccountMatrix detail view in step with its object space. On activation
 * it subscribes to the matrix Changed event and to the object space's custom refresh, commit and
 * rollback hooks, then fills the matrix items. Deactivation removes each of these handlers again.
 * Saving delegates to SaveChanges on the matrix. Refresh and rollback rebuild the items, redraw
 * the view and disable Save and Cancel until the matrix reports another change.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;

namespace PelriNo.Maintenance.Controllers
{
    public class DIADetailViewController : ViewController<DetailView>
    {
        /// <summary>
        /// This is the key under which this controller votes in the Enabled lists of Save and
        /// Cancel; other keys can still disable those actions independently.
        /// </summary>
        const string isModifiedKey = "Is modified";

        public DIADetailViewController()
        {
            TargetObjectType = typeof(BO.Maint.DefaultInterfaceAccountMatrix);
            TargetViewType = ViewType.DetailView;
        }
        protected override void OnDeactivated()
        {
            BO.Maint.DefaultInterfaceAccountMatrix matrixObject = View.CurrentObject as BO.Maint.DefaultInterfaceAccountMatrix;
            matrixObject.Changed -= matrix_Changed;
            ObjectSpace.CustomRefresh -= ObjectSpace_CustomRefresh;
            ObjectSpace.CustomCommitChanges -= ObjectSpace_CustomCommitChanges;
            ObjectSpace.CustomRollBack -= ObjectSpace_CustomRollBack;

            base.OnDeactivated();
        }
        protected override void OnActivated()
        {
            base.OnActivated();

            BO.Maint.DefaultInterfaceAccountMatrix matrixObject = View.CurrentObject as BO.Maint.DefaultInterfaceAccountMatrix;
            matrixObject.Changed += matrix_Changed;
            ObjectSpace.CustomRefresh += ObjectSpace_CustomRefresh;
            ObjectSpace.CustomCommitChanges += ObjectSpace_CustomCommitChanges;
            ObjectSpace.CustomRollBack += ObjectSpace_CustomRollBack;

            // Fills the matrix from the object space when the view opens; refresh and rollback
            // repeat the same call.
            matrixObject.PopulateMatrixItems(ObjectSpace);
        }
        private void ObjectSpace_CustomCommitChanges(object sender, System.ComponentModel.HandledEventArgs e)
        {
            BO.Maint.DefaultInterfaceAccountMatrix matrixObject = View.CurrentObject as BO.Maint.DefaultInterfaceAccountMatrix;
            // Handled stays false here, so the object space still runs its normal commit after the
            // matrix has saved its items.
            if (matrixObject != null) matrixObject.SaveChanges(ObjectSpace);
        }

        private void ObjectSpace_CustomRefresh(object sender, System.ComponentModel.HandledEventArgs e)
        {
            BO.Maint.DefaultInterfaceAccountMatrix matrixObject = View.CurrentObject as BO.Maint.DefaultInterfaceAccountMatrix;
            matrixObject.PopulateMatrixItems(ObjectSpace);

            View.Refresh();

            UpdateActionState(false);
            // Marking the event handled makes the object space skip its default refresh, so the
            // freshly rebuilt items stand as the view's state.
            e.Handled = true;
        }

        private void ObjectSpace_CustomRollBack(object sender, System.ComponentModel.HandledEventArgs e)
        {
            BO.Maint.DefaultInterfaceAccountMatrix matrixObject = View.CurrentObject as BO.Maint.DefaultInterfaceAccountMatrix;
            matrixObject.PopulateMatrixItems(ObjectSpace);

            View.Refresh();

            UpdateActionState(false);
            // Handled skips the default rollback; the items rebuilt from the object space replace
            // the discarded edits.
            e.Handled = true;
        }

        private void matrix_Changed(object sender, EventArgs e)
        {
            UpdateActionState(true);
        }

        private void UpdateActionState(bool modified)
        {
            ModificationsController modificationController = Frame.GetController<ModificationsController>();
            if (modificationController != null)
            {
                // With modified false, Save and Cancel are disabled. With true they are enabled
                // only if no other key in the same Enabled list is false.
                modificationController.SaveAction.Enabled[isModifiedKey] = modified;
                modificationController.CancelAction.Enabled[isModifiedKey] = modified;
            }
        }

    }
}
