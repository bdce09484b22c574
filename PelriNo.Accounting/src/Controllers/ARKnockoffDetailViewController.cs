/*
 * Mirrors the AP knockoff controller for receivables. On a change to the current object, or to any
 * object in the view's object space, UpdateListView looks at the knockoff's payment document. If
 * that document is an ARCN marked as bad debt, the view becomes read-only and the auto-match
 * controller in the frame is deactivated. For any other ARCN, editing is re-enabled. Handlers are
 * attached on activation and removed on deactivation.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using PelriNo.BO.AR;
using PelriNo.Sys;

namespace PelriNo.Accounting.Controllers
{
    public class ARKnockoffDetailViewController : ViewController<DetailView>
    {
        public ARKnockoffDetailViewController()
        {
            TargetObjectType = typeof(ARKnockoff);
            TargetViewId = "ARKnockoff_DetailView";
        }
        protected override void OnActivated()
        {
            View.ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
            View.CurrentObjectChanged += View_CurrentObjectChanged;
            base.OnActivated();
        }

        private void View_CurrentObjectChanged(object sender, EventArgs e)
        {
            UpdateListView();
        }

        protected override void OnDeactivated()
        {
            View.ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
            View.CurrentObjectChanged -= View_CurrentObjectChanged;
            base.OnDeactivated();
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            UpdateListView();
        }

        private void UpdateListView()
        {
            ARKnockoff knockoff = View.CurrentObject as ARKnockoff;
            if (knockoff != null && knockoff.Payment.Doc != null)
            {
                if (knockoff.Payment.Doc is ARCN)
                {
                    AutoMatchKnockoffItemsViewController controller = Frame.GetController<Controllers.AutoMatchKnockoffItemsViewController>();
                    // Clearing the "IsARWriteOff" key first means a credit note that is no longer
                    // bad debt leaves the auto-match controller active. The key is only set to
                    // false again for bad debt. Documents that are not ARCN leave both keys
                    // untouched.
                    controller?.Active.RemoveItem("IsARWriteOff");
                    ARCN cn = knockoff.Payment.Doc as ARCN;
                    if (cn.IsBadDebt)
                    {
                        controller?.Active.SetItemValue("IsARWriteOff", false);
                        View.AllowEdit.SetItemValue("IsARWriteOff", false);
                    }
                    else
                        View.AllowEdit.SetItemValue("IsARWriteOff", true);
                }
            }
        }
    }
}
