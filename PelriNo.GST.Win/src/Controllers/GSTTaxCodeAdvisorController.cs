/*
 * Drives the TaxCodeAdvisor wizard pages: on Finish it applies the advisor's result, and it
 * disables a static label on each known page. On activation it subscribes to the wizard's
 * FinishClick, switches modifications handling to Before, and stores the current view for the
 * Finish handler. Deactivation removes the FinishClick subscription, so the handler is attached
 * only while this controller is active. Which label is disabled depends on the detail view's Id,
 * matched against the eight wizard page ids.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Editors;
using PelriNo.GST.BO;
using DevExpress.XtraEditors;
using PelriNo.Base.Win.Controllers.Wizard;
using System.ComponentModel;
using System.Windows.Forms;
using View = DevExpress.ExpressApp.View;

namespace PelriNo.GST.Win.Controllers
{
    public class GSTTaxCodeAdvisorController : ViewController<DetailView>
    {
        /// <summary>
        /// Captured on activation so the Finish handler reads the current object of the view that
        /// was active when it was subscribed.
        /// </summary>
        private View _view;
        public GSTTaxCodeAdvisorController()
        {
            TargetObjectType = typeof(TaxCodeAdvisor);
        }
        protected override void OnActivated()
        {
            base.OnActivated();

            WizardController wizardController = Frame.GetController<WizardController>();
            // Both the wizard and modifications controllers are optional; each step is skipped
            // when the frame lacks that controller.
            if (wizardController != null)
                wizardController.WizardForm.WizardControl.FinishClick += GSTTaxCodeAdvisorController_FinishCllick;

            WinModificationsController winModificationsController = Frame.GetController<WinModificationsController>();

            if (winModificationsController != null)
                winModificationsController.ModificationsHandlingMode =
                    DevExpress.ExpressApp.SystemModule.ModificationsHandlingMode.Before;

            _view = View;
        }

        protected override void OnViewControlsCreated()
        {
            var detailView = View;
            ViewItem result;
            // Page01 disables its "MainText" label, and Pages 02 to 08 disable
            // "Static_Question_01". A control that is not a LabelControl is left as is, and any
            // other view Id changes nothing.
            switch (detailView.Id)
            {
                case "TaxCodeAdvisor_Wizard_Page01":
                    result = detailView.FindItem("MainText");
                    var staticText01 = result.Control as LabelControl;
                    if (staticText01 != null)
                        staticText01.Enabled = false;
                    break;
                case "TaxCodeAdvisor_Wizard_Page02":
                    result = detailView.FindItem("Static_Question_01");
                    var staticText02 = result.Control as LabelControl;
                    if (staticText02 != null)
                        staticText02.Enabled = false;
                    break;
                case "TaxCodeAdvisor_Wizard_Page03":
                    result = detailView.FindItem("Static_Question_01");
                    var staticText03 = result.Control as LabelControl;
                    if (staticText03 != null)
                        staticText03.Enabled = false;
                    break;
                case "TaxCodeAdvisor_Wizard_Page04":
                    result = detailView.FindItem("Static_Question_01");
                    var staticText04 = result.Control as LabelControl;
                    if (staticText04 != null)
                        staticText04.Enabled = false;
                    break;
                case "TaxCodeAdvisor_Wizard_Page05":
                    result = detailView.FindItem("Static_Question_01");
                    var staticText05 = result.Control as LabelControl;
                    if (staticText05 != null)
                        staticText05.Enabled = false;
                    break;
                // Pages 06, 07 and 08 share this branch because they disable the same item.
                case "TaxCodeAdvisor_Wizard_Page06":
                case "TaxCodeAdvisor_Wizard_Page07":
                case "TaxCodeAdvisor_Wizard_Page08":
                    result = detailView.FindItem("Static_Question_01");
                    var staticText010607 = result.Control as LabelControl;
                    if (staticText010607 != null)
                        staticText010607.Enabled = false;
                    break;
            }
            // The base call comes after the labels are changed, so base handling sees the
            // customized controls.
            base.OnViewControlsCreated();
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // The same event is unsubscribed here that OnActivated subscribed to, so repeated
            // activations do not stack handlers.
            WizardController wizardController = Frame.GetController<WizardController>();
            if (wizardController != null)
                wizardController.WizardForm.WizardControl.FinishClick -= GSTTaxCodeAdvisorController_FinishCllick;
        }

        /// <summary>
        /// The handler calls UpdateTaxCode on the advisor behind the stored view. The
        /// CancelEventArgs is left untouched, so finishing is not cancelled here.
        /// </summary>
        private void GSTTaxCodeAdvisorController_FinishCllick(object sender, CancelEventArgs e)
        {
            var advisor = _view.CurrentObject as TaxCodeAdvisor;
            advisor.UpdateTaxCode();
        }

    }
}
