/*
 * Adds an Open Payment action to root Payment views that opens the selected record in the
 * Payment_DetailView model view. The constructor builds the action, and UpdateActionActivity
 * enables it only with navigation rights and only in the two AP view ids. The Execute handler
 * reloads the current object into a fresh object space before showing it.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using PelriNo.BO.GL;

namespace PelriNo.AP.Controllers
{
    // For more typical usage scenarios, be sure to check out https://docs.devexpress.com/eXpressAppFramework/DevExpress.ExpressApp.ViewController.
    internal class OpenPaymentController : ViewController
    {
        private SimpleAction _ActionOpenPayment;

        public OpenPaymentController()
        {
            this.TargetObjectType = typeof(Payment);
            TargetViewNesting = Nesting.Root;
            _ActionOpenPayment = new SimpleAction(this, "Open Payment", DevExpress.Persistent.Base.PredefinedCategory.OpenObject);
            _ActionOpenPayment.ImageName = "BO_PV";
            _ActionOpenPayment.SelectionDependencyType = SelectionDependencyType.RequireSingleObject;
            _ActionOpenPayment.Execute += _ActionOpenPayment_Execute;
        }

        private void _ActionOpenPayment_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // The key is read from this view's object space but the object is fetched in a new
            // one, so the opened detail view edits separately from the current view. When the key
            // is null nothing is shown.
            object key = ObjectSpace.GetKeyValue(View.CurrentObject);
            if (key != null)
            {
                IObjectSpace objectSpace = Application.CreateObjectSpace();
                Payment selectedDocument = objectSpace.GetObjectByKey<Payment>(key);
                // The detail view is built from this specific model id rather than the default one
                // for Payment, whichever view the action was started from.
                IModelDetailView rmodelView = (IModelDetailView)Application.FindModelView("Payment_DetailView");
                e.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, rmodelView , true , selectedDocument);
            }
        }
        protected override void UpdateActionActivity(DevExpress.ExpressApp.Actions.ActionBase action)
        {
            base.UpdateActionActivity(action);
            action.Active.SetItemValue("Has Rights", DataManipulationRight.CanNavigate(typeof(Payment), null, ObjectSpace));
            // The action stays hidden in every Payment view other than these two ids, even when
            // rights allow navigation.
            action.Active.SetItemValue("Is AP Module", View.Id == "Payment_DetailView_AP" || View.Id == "Payment_ListView_AP");
        }

        public SimpleAction ActionOpenPayment { get => _ActionOpenPayment; }
    }
}
