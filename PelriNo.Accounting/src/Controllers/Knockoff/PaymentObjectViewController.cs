/*
 * Watches IPayment views for a property on the payment being set to a company or GL account, and
 * keeps the payment's knock-off items in line with that change. If the payment has AR or AP
 * matched data and a cleared bank reconciliation, the user must confirm. Yes clears the knock-off
 * and rebuilds the items; no puts the old value back. Otherwise the items are rebuilt at once,
 * except for ARReceipt and APPayment under ISysaVelApplication. Rebuilding deletes each item's
 * matched data, then asks the owning slip to refresh.
 */
using DevExpress.ExpressApp;
using PelriNo.Interfaces;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.SystemModule;
using System.Reflection;
using DevExpress.ExpressApp.DC;
using System.Linq;
using System.Collections.Generic;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.BaseImpl;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using PelriNo.Common;
using PelriNo.Accounting.BO;

namespace PelriNo.Accounting.Controllers.Knockoff
{
    public class PaymentObjectViewController : ViewController
    {
        public PaymentObjectViewController() : base()
        {
            // Targets any view of an IPayment, list views included.
            TargetObjectType = typeof(IPayment);
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
            base.OnDeactivated();
        }

        protected override void OnActivated()
        {
            ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
            base.OnActivated();
        }

        protected void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            var os = (XPObjectSpace)sender;
            // Changes without a property name are ignored; the payment examined is the view's
            // current object, not the changed object.
            if (e.Object is IPayment && e.PropertyName != null && (e.NewValue is ICompany || e.NewValue is GLAccount))
            {
                IPayment payment = View.CurrentObject as IPayment;
                if (payment == null)
                    return;

                var armatched = new PaymentObjectValidationHelper<ARMatchedData>();
                var apmatched = new PaymentObjectValidationHelper<APMatchedData>();
                // Cleared means a BankReconciliation row for this payment's document has a
                // ClearDate.
                bool checkCleared = ObjectSpace.FindObject<BankReconciliation>(CriteriaOperator.Parse("Not IsNull(ClearDate) && DocumentId = ?", payment.Doc.Id)) != null;


                // The single & evaluates both sides, so both matched-data lookups run even for an
                // uncleared payment.
                if ((armatched.IsMatched(os.Session, payment) || apmatched.IsMatched(os.Session, payment)) & checkCleared)
                {

                    if (Application is ISysaVelApplication sysaVelApplication)
                    {
                        // AskConfirmation returns the answer directly, so the choice is handled
                        // inline here.
                        var res = sysaVelApplication.AskConfirmation("This record is already knock-off. Changing the account will clear all knock-off items.\r\nDo you still want to continue?");
                        if (res != ConfirmationResult.Yes)
                        {
                            //Restore Value to Model
                            os.ObjectChanged -= ObjectSpace_ObjectChanged;
                            // Setting the member with the handler detached stops the restore from
                            // re-entering this method; e.g. changing GL account A to B and
                            // answering No puts A back.
                            os.Session.GetClassInfo(payment).GetMember(e.PropertyName).SetValue(payment, e.OldValue);
                            os.ObjectChanged += ObjectSpace_ObjectChanged;
                        }
                        else
                        {
                            //clear match
                            armatched.ClearKnockoff(os.Session, payment);
                            RefreshKnockoffDetails();
                        }
                    }
                    else
                    {
                        //let set back in modal case

                        ConfirmationDialog msg = new ConfirmationDialog();
                        msg.message = "This record is already knock-off. Changing the account will clear all knock-off items. Do you still want to continue?";
                        ShowViewParameters svp = new ShowViewParameters();
                        svp.TargetWindow = TargetWindow.NewModalWindow;
                        // The dialog shares the payment's object space.
                        DetailView dv = Application.CreateDetailView(os, msg, false);
                        svp.CreatedView = dv;

                        DialogController dc = Application.CreateController<DialogController>();
                        // Answering Yes must not save the object space.
                        dc.SaveOnAccept = false;
                        dc.AcceptAction.Caption = "Yes";
                        dc.Accepting += (s, e1) =>
                        {
                            //clear match
                            armatched.ClearKnockoff(os.Session, payment);
                            RefreshKnockoffDetails();


                        };

                        dc.CancelAction.Caption = "No";
                        // No restores the old value as in the inline path, then refreshes the view
                        // so the editor shows it.
                        dc.Cancelling += (s, e1) =>
                        {
                            os.ObjectChanged -= ObjectSpace_ObjectChanged;
                            os.Session.GetClassInfo(payment).GetMember(e.PropertyName).SetValue(payment, e.OldValue);
                            os.ObjectChanged += ObjectSpace_ObjectChanged;
                            View.Refresh();
                        };

                        svp.Controllers.Add(dc);

                        // No source frame is given for this modal window.
                        Application.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));

                    }

                }

                else
                {
                    // For a payment that is not both matched and cleared, ARReceipt and APPayment
                    // keep their knock-off items under ISysaVelApplication. Every other case
                    // rebuilds them.
                    if (Application is ISysaVelApplication)
                    {
                        if (payment is ARReceipt || payment is APPayment)
                            return;
                    }

                    RefreshKnockoffDetails();
                }
            }

        }

        protected virtual void ProcessAccountChanging(ObjectChangedEventArgs e, XPObjectSpace os, IPayment payment, PaymentObjectValidationHelper<ARMatchedData> armatched)
        {

        }

        protected void RefreshKnockoffDetails()
        {
            IPayment payment = View.CurrentObject as IPayment;
            // Opening-balance payments keep their knock-off items untouched.
            if (!(payment is IOpeningBalance))
            {
                // The first public member whose type implements IPaymentOwner is taken as the
                // slip; with none, nothing happens.
                var member = View.ObjectTypeInfo.Members.Where(o => o.IsPublic && typeof(IPaymentOwner).IsAssignableFrom(o.MemberType)).FirstOrDefault();
                if (member != null)
                {
                    IPaymentOwner slip = (IPaymentOwner)member.GetValue(payment);
                    List<IMatchedData> deleteList = new List<IMatchedData>();
                    foreach (PelriNo.BO.KnockoffDetailItem item in slip.KnockoffItems)
                    {
                        if (item.MatchedData != null)
                            deleteList.Add(item.MatchedData);
                    }
                    if (deleteList.Count > 0)
                    {
                        // Matched data objects are gathered first and deleted in a single call
                        // once the walk over KnockoffItems is done.
                        ObjectSpace.Delete(deleteList);
                    }
                    // RefreshData runs even when nothing was deleted.
                    slip.RefreshData();
                }
            }
        }
    }
}
