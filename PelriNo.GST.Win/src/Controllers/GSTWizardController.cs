/*
 * Adds a "GST Wizard" action to TaxReturns views and hooks it into new-object creation. When New
 * is about to create a TaxReturns or a subtype, the user must confirm bank reconciliation. Cancel
 * aborts the creation, while OK runs the wizard action, which creates a GSTAdvisor in its own
 * object space and opens it as a wizard. When the TaxReturns object is created, any advisor dates
 * are copied onto it and the wizard object space is disposed. An inquiry over the taxable period
 * then runs, and the status becomes Inquiry. While the controller is active, wizard forms open
 * maximized and their cancel button reads as a localized "Skip".
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Core;
using PelriNo.Base.Win.Controllers.Wizard;
using PelriNo.Base.Win.Wizard;
using PelriNo.BO;
using PelriNo.GST.BO;
using DevExpress.ExpressApp.SystemModule;

namespace PelriNo.GST.Win.Controllers
{
    public  class GSTWizardController : ViewController
    {
        /// <summary>
        /// The wizard action and the two fields below carry its result across events. They are set
        /// when the action runs and cleared once ObjectCreated has consumed them.
        /// </summary>
        private SimpleAction _ActionGSTAdvisorWizard;
        IObjectSpace _wizardObjectSpace;
        GSTAdvisor _gstAdvisor;
        public GSTWizardController()
           {
            TargetObjectType = typeof(TaxReturns);
            // The action is owned by this controller; its Execute handler builds the wizard.
            _ActionGSTAdvisorWizard = new SimpleAction(this, "GST Wizard", "GSTAdvisorWizard") { ImageName = "BO_Task" };
            _ActionGSTAdvisorWizard.Execute += _ActionGSTAdvisorWizard_Execute;
            }
        

        protected override void OnActivated()
        {
            base.OnActivated();
             NewObjectViewController controller = Frame.GetController<NewObjectViewController>();
             if (controller != null)
             {
                 controller.NewObjectAction.Executing += NewObjectAction_Executing;
                 controller.ObjectCreated += GSTWizardController_ObjectCreated;
             }
            // Application-wide template customization is subscribed on activation and removed on
            // deactivation.
            Application.CustomizeTemplate += Application_CustomizeTemplate;
        }

        private void GSTWizardController_ObjectCreated(object sender, ObjectCreatedEventArgs e)
        {
            TaxReturns main = e.CreatedObject as TaxReturns;
            if (main!=null)
            {
                // Without a completed wizard the new object keeps its own dates, but the inquiry
                // below still runs.
                if (_gstAdvisor != null)
                {
                    main.TaxableStartDate = _gstAdvisor.DateFrom;
                    main.TaxableEndDate = _gstAdvisor.DateTo;
                    _gstAdvisor = null;
                }
                if (_wizardObjectSpace != null)
                {
                    // The advisor lives in this object space, so the space is disposed only after
                    // its dates have been copied.
                    _wizardObjectSpace.Dispose();
                    _wizardObjectSpace = null;
                }
                // Every created TaxReturns gets an inquiry and Inquiry status, whether or not the
                // wizard was used.
                main.Inquiry(main.TaxableStartDate, main.TaxableEndDate);
                main.Status = TaxReturnStatus.Inquiry;
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            var controller = Frame.GetController<NewObjectViewController>();
            if (controller != null)
            {
                controller.NewObjectAction.Executing -= NewObjectAction_Executing;
                controller.ObjectCreated -= GSTWizardController_ObjectCreated;
            }

            Application.CustomizeTemplate -= Application_CustomizeTemplate;
        }
        private void NewObjectAction_Executing(object sender, CancelEventArgs e)
        {
            SingleChoiceAction selectedAction = (SingleChoiceAction)sender;
            // With no selected type there is nothing to check, and creation proceeds.
            if (selectedAction.SelectedItem == null) return;
            var objectType = selectedAction.SelectedItem.Data as System.Type;
            // IsAssignableFrom makes subclasses of TaxReturns trigger the prompt too.
            if (objectType != null && typeof(TaxReturns).IsAssignableFrom(objectType))
            {
                // Any answer other than OK cancels creation of the object.
                if (Messaging.DefaultMessaging.Show("Have you done the bank reconciliation for all of your bank accounts?\r\n"
                    + "\nWhy do you need to complete your bank reconciliation?\r\n" +
                    "By reconciled your bank accounts with your bank statement, you can identify unknown payments from your customers " +
                    "as advanced payment, and you can spot the returned cheque in earlier stage.",
                    "Have you done the bank reconciliation?",
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Question) != DialogResult.OK)
                    e.Cancel = true;
                else
                _ActionGSTAdvisorWizard.DoExecute();

            }
        }

        private void Application_CustomizeTemplate(object sender, CustomizeTemplateEventArgs e)
        {
            WizardDetailViewForm wizardForm = e.Template as WizardDetailViewForm;
            if (wizardForm != null)
            {
                // Only templates that are wizard forms are changed; other templates pass through.
                wizardForm.WindowState = FormWindowState.Maximized;
                wizardForm.WizardControl.CancelText = CaptionHelper.GetLocalizedText("DialogButtons", "Skip");
            }
        }

        private void _ActionGSTAdvisorWizard_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // The wizard gets a fresh object space, separate from the view's, so the advisor is
            // edited outside the current view's data.
            _wizardObjectSpace = Application.CreateObjectSpace();
            _gstAdvisor = _wizardObjectSpace.CreateObject<GSTAdvisor>();
            e.CreateWizardView(_wizardObjectSpace, _gstAdvisor, View);
        }
    }
}
