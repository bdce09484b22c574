/*
 * Keeps the AP knockoff detail view in step with its payment document. Whenever the current object
 * changes, or any object in the view's object space changes, UpdateListView reads the knockoff's
 * payment document. If that document is an APPayment imported as a service payment, the view is
 * made read-only and the auto-match controller in the same frame is switched off. For any other
 * APPayment, editing is turned back on. Both handlers are attached on activation and detached on
 * deactivation, so they last only as long as the view.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using PelriNo.BO.AP;
using PelriNo.Sys;

namespace PelriNo.Accounting.Controllers
{
    public class APKnockoffDetailViewController : ViewController<DetailView>
    {
        public APKnockoffDetailViewController()
        {
            TargetObjectType = typeof(APKnockoff);
            TargetViewId = "APKnockoff_DetailView";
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
            APKnockoff knockoff = View.CurrentObject as APKnockoff;
            if (knockoff != null && knockoff.Payment.Doc != null)
            {
                if (knockoff.Payment.Doc is APPayment)
                {
                    AutoMatchKnockoffItemsViewController controller = Frame.GetController<Controllers.AutoMatchKnockoffItemsViewController>();
                    // The "IsPaymentImport" key is removed before it may be set again. This lets
                    // the auto-match controller become active again once the payment is no longer
                    // an imported service payment, because nothing else here switches that key
                    // back to true. Payment documents that are not APPayment never reach this step
                    // and leave both keys as they were.
                    controller?.Active.RemoveItem("IsPaymentImport");
                    APPayment payment = knockoff.Payment.Doc as APPayment;
                    if (payment.IsImportedServicePayment)
                    {
                        controller?.Active.SetItemValue("IsPaymentImport", false);
                        View.AllowEdit.SetItemValue("IsPaymentImport", false);
                    }
                    else
                        View.AllowEdit.SetItemValue("IsPaymentImport", true);
                }
            }
        }
    }
}
