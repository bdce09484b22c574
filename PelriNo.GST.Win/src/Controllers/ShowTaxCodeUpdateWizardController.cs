/*
 * Adds a "GST Tax Codes Update Wizard" action to TaxCodes list views. It is active only when the
 * country code is "MY" and GST is applicable. Running it brings up the update wizard form: it
 * reuses a form already open or else builds a new one from the outdated tax codes that
 * TaxCodeChecker finds through the database connection string.
 */
using System.Linq;

using System.Windows.Forms;

using PelriNo.BO;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Validation;


using DevExpress.ExpressApp.Win.Core;
using DevExpress.ExpressApp.Xpo;

using PelriNo.GST.BO;
using PelriNo.Common;


using DevExpress.ExpressApp.DC;


using PelriNo.GST.Win.Forms.TaxCodeUpdateWizard;
using PelriNo.Xpo;
using ListView = DevExpress.ExpressApp.ListView;




namespace PelriNo.GST.Win.Controllers
{
	public class ShowTaxCodeUpdateWizardController : ObjectViewController<ListView, PelriNo.BO.GST.TaxCodes>
	{
		private SimpleAction _ActionShowTaxCodeUpdateWizard;
		public ShowTaxCodeUpdateWizardController()
		{
			_ActionShowTaxCodeUpdateWizard = new SimpleAction(this, "Tax Codes Update Wizard", DevExpress.Persistent.Base.PredefinedCategory.Edit);
			_ActionShowTaxCodeUpdateWizard.Caption = "GST Tax Codes Update Wizard";
			_ActionShowTaxCodeUpdateWizard.Execute += new SimpleActionExecuteEventHandler(_ActionShowTaxCodeUpdateWizard_Execute);
		}

		protected override void OnActivated()
		{
			base.OnActivated();


			string code = PelriNo.Sys.GlobalData.CountryCode;
			bool visible = PelriNo.Helpers.CountryTaxHelper.IsTaxApplicable("GST");
			if (code != "MY" || !visible)
			{
				// Setting this Active key to false deactivates the whole controller, so the action
				// is not shown.
				Active["Deactivation in code"] = false;
			}
		}

		private void _ActionShowTaxCodeUpdateWizard_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			// Searching OpenForms keeps a single wizard instance; an open form is brought to the
			// front as it is, without reloading its tax codes.
			TaxCodeUpdateWizardForm tuwForm = System.Windows.Forms.Application.OpenForms.OfType<TaxCodeUpdateWizardForm>().FirstOrDefault();
			if (tuwForm == null)
			{
				var checker = new TaxCodeChecker(null);
				// The connection string is taken from the current object space, so the check runs
				// against that object space's database.
				var taxCodesModel = checker.GetOutDatedTaxCodes(PelriNo.Xpo.ConnectionHelper.GetSqlConnectionString(ObjectSpace));
				tuwForm = new TaxCodeUpdateWizardForm(taxCodesModel);
			}

			tuwForm.Show();
			tuwForm.BringToFront();
		}
	}
}
