/*
 * On save of a knock-off payment detail view, checks a system setting for payments that are not
 * fully knocked off. Customer and supplier payments each read their own setting. A value of Allow
 * lets the save go on; otherwise a payment with an unmatched amount gets a modal warning. Under
 * Block the dialog has no accept button, and under any other value it offers Continue.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.Accounting.BO;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.Enums;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using System;
using System.ComponentModel;

namespace PelriNo.Accounting.Controllers.Knockoff
{
    public class KnockoffPaymentViewController : ViewController<DetailView>
    {
        public KnockoffPaymentViewController() : base()
        {
            TargetObjectType = typeof(IKnockoffPayment);
        }



        protected override void OnActivated()
        {
            base.OnActivated();
            ObjectSpace.Committing += ObjectSpace_Committing;
        }

        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {

            // An earlier handler already cancelled the save, so no check or dialog is needed.
            if (e.Cancel) return;

            if (View.CurrentObject is IKnockoffPayment item)
            {

                // Deposits are never checked.
                if (item is PelriNo.BO.AR.Deposits) return;

                // Validation Control for sales customer payment  
                var os = (XPObjectSpace)sender;
                Session session = os.Session;
                var control = AllowBlockWarningControl.Allow;
                if (item is IARKnockoffPayment)
                    control = PelriNo.BO.Maint.SystemData.GetSystemData(session, "CustomerPaymentNotFullyKnockOff", AllowBlockWarningControl.Allow);
                else if (item is IAPKnockoffPayment)
                    control = PelriNo.BO.Maint.SystemData.GetSystemData(session, "SupplierPaymentNotFullyKnockOff", AllowBlockWarningControl.Allow);
                // Payments that are neither AR nor AP, and a setting of Allow (also when none is
                // stored), skip the check.
                if (control == AllowBlockWarningControl.Allow) return;
                // Only a positive unmatched amount triggers the dialog; zero or negative passes.
                if (item.UnmatchAmount > 0)
                    e.Cancel = ShowValidationResult(os, control);
            }


        }

        private bool ShowValidationResult(XPObjectSpace os, AllowBlockWarningControl control)
        {
            // Starts as cancel and turns false only when the Accepting handler runs; Block never
            // wires that handler.
            bool cancel = true;
            ConfirmationDialog msg = new ConfirmationDialog();
            msg.message = $@"The amount is not fully knock-off!";

            ShowViewParameters svp = new ShowViewParameters();
            svp.TargetWindow = TargetWindow.NewModalWindow;
            svp.CreatedView = Application.CreateDetailView(os, msg, false); ;

            DialogController dc = Application.CreateController<DialogController>();
            dc.WindowTemplateChanged += Dlc_WindowTemplateChanged;
            // Accepting must not commit the object space, which is the payment's own and is
            // already committing.
            dc.SaveOnAccept = false;
            if (control == AllowBlockWarningControl.Block)
                dc.AcceptAction.Active.SetItemValue("Block", false);
            else
            {
                dc.AcceptAction.Caption = "Continue";


                dc.Accepting += (s, e) =>
                {
                    cancel = false;

                };
            }

            svp.Controllers.Add(dc);

            Application.ShowViewStrategy.ShowView(svp, new ShowViewSource(Frame, null));
            return cancel;
        }

        private void Dlc_WindowTemplateChanged(object sender, EventArgs e)
        {
            DialogController dc = (DialogController)sender;
            if (Application is ISysaVelApplication sysaVelApplication)
            {
                // Sizes the warning window to 500 by 200 once its template exists.
                sysaVelApplication.Resize(dc.Window.Template, 500, 200, true);
            }
        }
        protected override void OnDeactivated()
        {
            // Matches the subscription made in OnActivated.
            ObjectSpace.Committing -= ObjectSpace_Committing;
            base.OnDeactivated();
        }
    }
}
