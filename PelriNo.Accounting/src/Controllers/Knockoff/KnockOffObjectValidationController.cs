/*
 * For detail views of IKnockoffObjectValidator, makes the current object reload its knock-off
 * values once the view controls exist, and again each time the current object changes.
 */
using DevExpress.ExpressApp;
using PelriNo.Interfaces;

namespace PelriNo.Accounting.Controllers.Knockoff
{
    public class KnockOffObjectValidationController : ObjectViewController<DetailView, IKnockoffObjectValidator>
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            // Paired with the unsubscribe in OnDeactivated so a reused view does not keep calling
            // back.
            View.CurrentObjectChanged += View_CurrentObjectChanged;
        }

        private void View_CurrentObjectChanged(object sender, System.EventArgs e)
        {
            ReadKnockoffObjectValues();
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            ReadKnockoffObjectValues();
        }

        protected override void OnDeactivated()
        {
            View.CurrentObjectChanged -= View_CurrentObjectChanged;
            base.OnDeactivated();
        }

        private void ReadKnockoffObjectValues()
        {
            // A null object or one that is not a validator is skipped.
            if (View.CurrentObject is IKnockoffObjectValidator validator)
            {
                validator.ReadKnockoffObjectValues();
            }
        }
    }
}
