/*
 * Before a commit, finds the matched payment records being saved whose payment and pay-for rates
 * and local amounts differ. Each such record without a forex posting date gets the later of its
 * payment and pay-for documents' dates. The records are then shown in a modal
 * SetForexGainLossPostingDate dialog. Accepting checks every date against the cutoff date read at
 * activation and then against the posting-period rule. The dialog handlers set the Cancel flag of
 * the commit that raised the event.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.Accounting.Controllers
{
    // BO. names below mean PelriNo.BO, not this part's own BO namespace.
    using BO = PelriNo.BO;

    // note: if forex amount is used with posting date, the posting date should also consider payment doc date
    public class SetForexGainLossPostingDateController : ViewController
    {
        /// <summary>
        /// Read from GlobalData on each activation and used by the dialog's Accepting handler.
        /// </summary>
        private DateTime _cutoffDate;

        public SetForexGainLossPostingDateController()
        {
            TargetObjectType = typeof(BO.KnockoffDetailItem);
        }

        protected override void OnDeactivated()
        {
            // Detaches from the same ObjectSpace that OnActivated subscribed to.
            ObjectSpace.Committing -= ObjectSpace_Committing;

            base.OnDeactivated();
        }

        protected override void OnActivated()
        {
            _cutoffDate = GlobalData.Instance.AccountDate.GetCutoffDate();

            ObjectSpace.Committing += ObjectSpace_Committing;

            base.OnActivated();
        }

        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            // Does nothing when another handler has already cancelled the commit.
            if (e.Cancel) return;

            // Keeps records with positive Payment and PaymentLocal where both the rates and the
            // local amounts differ. For example, rates 4.2 and 4.0 with local amounts 420 and 400
            // qualify, but equal rates exclude a record.
            IMatchedData[] matchedDetails = ((IObjectSpace)sender).GetObjectsToSave(false).OfType<IMatchedData>().Where(o => o.Payment > 0 && o.PaymentLocal > 0
                            && o.PaymentCurrencyRate != o.PayForDocCurrencyRate
                            && o.PaymentLocal != o.PayForAmountLocal
                            ).ToArray();

            // With no such records, no dialog is shown and the commit goes ahead.
            if (matchedDetails.Length == 0) return;

            foreach(IMatchedData detail in matchedDetails)
            {
                // A date already set is kept; only DateTime.MinValue, meaning unset, is filled in.
                if(detail.ForexPostingDate == DateTime.MinValue)
                {
                    IPayment payment = detail.GetPaymentObject();
                    if (payment != null)
                    {
                        BO.IAccountDoc paymentDoc = detail.GetPaymentObject().Doc;
                        BO.IAccountDoc payForDoc = detail.GetPayForObject().Doc;

                        // Documents implementing IPostingDate use their PostingDate and others use
                        // DocDate. The later of the two dates wins, and a tie yields the same date
                        // either way.
                        DateTime paymentDocDate = paymentDoc is BO.IPostingDate ? (paymentDoc as BO.IPostingDate).PostingDate : paymentDoc.DocDate;
                        DateTime payForDocDate = payForDoc is BO.IPostingDate ? (payForDoc as BO.IPostingDate).PostingDate : payForDoc.DocDate;

                        // use later posting date as preferred forex posting date
                        if (paymentDocDate > payForDocDate)
                            detail.ForexPostingDate = paymentDocDate;
                        else
                            detail.ForexPostingDate = payForDocDate;
                    }
                }
            }

            // In a nested frame the dialog uses the parent detail view's edit mode; in a root frame
            // it uses the current view's edit mode when that view is a detail view.
            NestedFrame nestedFrame = this.Frame as NestedFrame;
            // In a nested frame, the parent view item's view supplies the edit mode; in a root
            // frame, the current view does when it is a detail view.
            DetailView dview = nestedFrame != null ? nestedFrame.ViewItem.View as DetailView : View as DetailView;
            // The dialog holds the same array, so dates edited there are the ones checked in
            // Accepting.
            SetForexGainLossPostingDate setPostingDate = new SetForexGainLossPostingDate() { Items = matchedDetails };
            DialogController dlc = new DialogController();
            // SaveOnAccept is false, so accepting does not commit the object space itself.
            dlc.SaveOnAccept = false;            

            ShowViewParameters showViewParameters = new ShowViewParameters();
            // The dialog view is created in the same ObjectSpace, so edits act on the objects
            // being committed.
            DetailView createdView = Application.CreateDetailView(ObjectSpace, setPostingDate, false);
            if (dview != null)
                createdView.ViewEditMode = dview.ViewEditMode;
            showViewParameters.CreatedView = createdView;
            showViewParameters.TargetWindow = TargetWindow.NewModalWindow;
            showViewParameters.Controllers.Add(dlc);
            // Sizes the dialog to 800 by 600 only when the application implements
            // ISysaVelApplication.
            dlc.WindowTemplateChanged += (object s, EventArgs evt) => 
            {
                if (Application is ISysaVelApplication)
                {
                    (Application as ISysaVelApplication).Resize(dlc.Window.Template as IFrameTemplate, 800, 600, true);
                }
            };
            // Cancelling both the dialog and the outer commit (e) keeps the dialog open and the
            // save blocked until every date is valid. Without ISysaVelApplication an exception is
            // thrown instead.
            dlc.Accepting += (object s, DialogControllerAcceptingEventArgs evt) =>
            {
                // find first date earlier than cutoff date
                IMatchedData dateEarlierCutoff = setPostingDate.Items.Where(o => o.ForexPostingDate < _cutoffDate).FirstOrDefault();
                // The cutoff check runs first; the posting-period check runs only when no date is
                // before the cutoff.
                if (dateEarlierCutoff != null)
                {
                    // The message text is looked up from localized "Exceptions" captions.
                    string message = CaptionHelper.GetLocalizedText("Exceptions", "InvalidForexPostingDate");
                    if (Application is ISysaVelApplication)
                    {
                        evt.Cancel = true;
                        e.Cancel = true;
                        (Application as ISysaVelApplication).ShowInformation(message);                        
                    }
                    else
                    {
                        throw new UserFriendlyException(message);
                    }
                }
                else
                {
                    string message = "";
                    // IsValidPostingPeriod fills message by ref; FirstOrDefault stops at the first
                    // failing record, so the message shown belongs to that record's date and
                    // PayForCode.
                    IMatchedData invalidPostingDate = setPostingDate.Items.Where(o => !ValidationHelper.IsValidPostingPeriod(o.ForexPostingDate, (ObjectSpace as XPObjectSpace).Session, o.PayForCode, ref message)).FirstOrDefault();
                    if (invalidPostingDate != null)
                    {
                        if (Application is ISysaVelApplication)
                        {
                            evt.Cancel = true;
                            e.Cancel = true;
                            (Application as ISysaVelApplication).ShowInformation(message);
                        }
                        else
                        {
                            throw new UserFriendlyException(message);
                        }
                    }
                    else
                    {
                        // The commit is allowed only after every date passes both checks.
                        e.Cancel = false;
                    }
                }
            };
            // Closing the dialog without accepting cancels the commit.
            dlc.Cancelling += (object s, EventArgs evt) =>
            {
                e.Cancel = true;
            };
            // Shown with no source frame or action, and only while the commit is still
            // uncancelled.
            if (!e.Cancel)
                Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
        }
    }
}
