/*
 * Adds an Open Purchase Debit Note action to root APDN views that opens the matching PurchaseDN in
 * its default detail view. The action works only for a single selected APDN whose FromDocType is
 * set, and only while navigation rights for APDN hold. Execute then looks up a PurchaseDN in a new
 * object space, using the APDN's own key.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using PelriNo.BO.AP;


using PelriNo.BO.Purchase;

namespace PelriNo.AP.Controllers
{
    public class OpenPurchaseDNController : ViewController
    {
        private SimpleAction _ActionOpenPurchaseDN;

        public OpenPurchaseDNController()
        {
            // Target required Views (via the TargetXXX properties) and create their Actions.
            this.TargetObjectType = typeof(APDN);
            TargetViewNesting = Nesting.Root;
            _ActionOpenPurchaseDN = new SimpleAction(this, "Open Purchase Debit Note", DevExpress.Persistent.Base.PredefinedCategory.OpenObject);
            // A selected row with a null FromDocType leaves the action disabled.
            _ActionOpenPurchaseDN.TargetObjectsCriteria = "FromDocType Is Not Null";
            _ActionOpenPurchaseDN.ImageName = "BO_Note";
            _ActionOpenPurchaseDN.SelectionDependencyType = SelectionDependencyType.RequireSingleObject;
            _ActionOpenPurchaseDN.Execute += _ActionOpenPurchaseDN_Execute;
        }

        protected override void UpdateActionActivity(DevExpress.ExpressApp.Actions.ActionBase action)
        {
            base.UpdateActionActivity(action);
            action.Active.SetItemValue("Has Rights", DataManipulationRight.CanNavigate(typeof(APDN), null, ObjectSpace));
        }

        private void _ActionOpenPurchaseDN_Execute(object sender, DevExpress.ExpressApp.Actions.SimpleActionExecuteEventArgs e)
        {
            object key = ObjectSpace.GetKeyValue(View.CurrentObject);
            if (key != null)
            {
                IObjectSpace objectSpace = Application.CreateObjectSpace();
                // The APDN key is reused as the PurchaseDN key. When no PurchaseDN has that key,
                // CreatedView stays unset and no view opens.
                PurchaseDN purchaseDN = objectSpace.GetObjectByKey<PurchaseDN>(key);
                if (purchaseDN != null)
                    e.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, purchaseDN, true);
            }
        }

        public SimpleAction ActionOpenPurchaseDN { get => _ActionOpenPurchaseDN; }
    }
}
