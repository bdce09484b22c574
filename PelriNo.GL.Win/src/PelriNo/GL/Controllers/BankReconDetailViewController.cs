/*
 * Runs the bank reconciliation detail view. The Inquiry action refills the current BankRecon's
 * list and redraws the view, and a change to StatementDate is passed to the subclass. When the
 * object space commits, the ticked rows get their clear date. The handlers are attached on
 * activation and removed on deactivation, so the same object space does not fire them twice.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using PelriNo.GL.BO;

namespace PelriNo.GL.Controllers
{
    /// <summary>
    /// Bank reconciliation: Inquiry lists the account's entries as at the statement date, saving
    /// clears the ticked ones on that date; a changed statement date asks for a new inquiry.
    /// </summary>
    public abstract class BankReconDetailViewController : ViewController<DetailView>
    {
        protected BankReconDetailViewController()
        {
            TargetObjectType = typeof(BankRecon);
            var inquiry = new SimpleAction(this, "BankReconInquiry", PredefinedCategory.View) { Caption = "Inquiry" };
            inquiry.Execute += (s, e) =>
            {
                ((BankRecon)View.CurrentObject).Inquiry();
                // The view is redrawn so that the rebuilt list appears.
                View.Refresh();
            };
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
            ObjectSpace.Committing += ObjectSpace_Committing;
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
            ObjectSpace.Committing -= ObjectSpace_Committing;
            base.OnDeactivated();
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            if (e.Object is BankRecon && e.PropertyName == nameof(BankRecon.StatementDate))
                OnStatementDateChanged();
        }

        /// <summary>
        /// The clear dates are set while the commit is starting, so they are saved together with
        /// the rest of the view's changes.
        /// </summary>
        private void ObjectSpace_Committing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((BankRecon)View.CurrentObject).ApplyClearDates();
        }

        protected abstract void OnStatementDateChanged();
    }
}
