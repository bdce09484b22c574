/*
 * Adds an "SST Wizard" action to SSTReturns views. Running it creates an SSTAdvisor in a new
 * object space and shows it as a wizard, keeping both in fields. When NewObjectViewController then
 * creates an SSTReturns, the advisor's date range is copied in, the advisor is cleared, the
 * wizard's object space is disposed, and the return runs its inquiries and is set to Draft. Before
 * any SSTReturns is created, the user must confirm bank reconciliation, or creation is cancelled.
 * Wizard forms open maximized with the cancel button labelled Skip.
 */
using System;



using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Validation;


using DevExpress.ExpressApp.Win.Core;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.Utils;

using PelriNo.GST.BO;

using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.SystemModule;
using System.ComponentModel;
using PelriNo.Base.Win.Wizard;
using System.Windows.Forms;




namespace PelriNo.GST.Win.Controllers
{
	public class SSTWizardController : ViewController
	{
		/// <summary>
		/// Object space opened for the wizard; it is disposed and cleared on the next ObjectCreated
		/// for an SSTReturns.
		/// </summary>
		private IObjectSpace _os;
		/// <summary>
		/// Advisor whose dates seed the next new return; when it is null, the return keeps its own
		/// default dates.
		/// </summary>
		private SSTAdvisor _advisor;
		private SimpleAction _ActionSSTAdvisorWizard;

		public SSTWizardController()
		{
			this.TargetObjectType = typeof(PelriNo.GST.BO.SSTReturns);
			_ActionSSTAdvisorWizard = new DevExpress.ExpressApp.Actions.SimpleAction(this, "SST Wizard", "SSTAdvisorWizard");
			_ActionSSTAdvisorWizard.ImageName = "BO_Task";
			_ActionSSTAdvisorWizard.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(_ActionSSTAdvisorWizard_Execute);
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			
			NewObjectViewController controller = Frame.GetController<NewObjectViewController>();
			if (controller != null)
			{
				// If the frame has no NewObjectViewController, there is neither the reconciliation
				// prompt nor the initialization of new returns.
				controller.NewObjectAction.Executing += NewObjectAction_Executing;
				controller.ObjectCreated += SSTWizardController_ObjectCreated;
			}
			// CustomizeTemplate is an application-wide event, so OnDeactivated must unsubscribe it
			// to stop wizard forms being altered after this view closes.
			Application.CustomizeTemplate += Application_CustomizeTemplate;
		}

		private void SSTWizardController_ObjectCreated(object sender, ObjectCreatedEventArgs e)
		{
			SSTReturns target = e.CreatedObject as SSTReturns;

			if (target != null)
			{
				if (_advisor != null)
				{
					// Initial values from the advisor
					target.TaxableStartDate = _advisor.DateFrom;
					target.TaxableEndDate = _advisor.DateTo;
					_advisor = null;
				}
				if (_os != null)
				{
					_os.Dispose();
					_os = null;
				}

				// Both inquiry overloads are called in this order, first with the dates and the
				// bad-debt-only flag and then without arguments, and the status is set to Draft
				// only after both.
				target.Inquiry(target.TaxableStartDate, target.TaxableEndDate, target.SstBadDebtOnly);
				target.Inquiry();

				target.Status = TaxReturnStatus.Draft;
			}
		}

		private void NewObjectAction_Executing(object sender, CancelEventArgs e)
		{
			SingleChoiceAction action = (SingleChoiceAction)sender;

			// With no selected item there is nothing to check, so creation goes ahead without the
			// prompt.
			if (action.SelectedItem == null)
				return;
			Type objectType = action.SelectedItem.Data as Type;
			// The selected item's Data carries the type to create; SSTReturns and its subclasses
			// all trigger the prompt.
			if (objectType != null && typeof(SSTReturns).IsAssignableFrom(objectType))
			{
				if (Messaging.DefaultMessaging.Show("Have you done the bank reconciliation for all of your bank accounts?\r\n\nWhy do you need to complete your bank reconciliation?\r\nBy reconciled your bank accounts with your bank statement, you can identify unknown payments from your customers as advanced payment, and you can spot the returned cheque in earlier stage.",
											"Have you done the bank reconciliation?",
											System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.OK)
				{
					// Any answer other than OK cancels the creation of the new object.
					e.Cancel = true;
				}
			}
		}
		private void _ActionSSTAdvisorWizard_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			// The advisor is created in its own object space so the wizard's edits stay apart from
			// the current view's object space.
			_os = Application.CreateObjectSpace();
			_advisor = _os.CreateObject<SSTAdvisor>();
			e.CreateWizardView(_os, _advisor, View);
		}

		private void Application_CustomizeTemplate(object sender, CustomizeTemplateEventArgs e)
		{
			// Only wizard detail forms are changed; all other templates are left as they are.
			WizardDetailViewForm form = e.Template as WizardDetailViewForm;
			if (form != null)
			{
				form.WindowState = FormWindowState.Maximized;
				// The caption comes from the localized "DialogButtons" group under the "Skip" key.
				form.WizardControl.CancelText = CaptionHelper.GetLocalizedText("DialogButtons", "Skip");
			}
		}

		protected override void OnDeactivated()
		{
			base.OnDeactivated();
			NewObjectViewController controller = Frame.GetController<NewObjectViewController>();
			if (controller != null)
			{
				controller.NewObjectAction.Executing -= NewObjectAction_Executing;
				controller.ObjectCreated -= SSTWizardController_ObjectCreated;
			}

			Application.CustomizeTemplate -= Application_CustomizeTemplate;
		}



	}



}
