/*
 * Adds an Open Purchase Return action to root APCN views that opens the PurchaseReturns object
 * sharing the selected APCN's key. The action is enabled only for a single selected APCN whose
 * FromDocType is not null, and only while navigation rights for APCN hold. Execute loads the
 * return into a new object space and shows its default detail view.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using PelriNo.BO.AP;
using PelriNo.BO.Purchase;

namespace PelriNo.AP.Controllers
{
    // For more typical usage scenarios, be sure to check out https://docs.devexpress.com/eXpressAppFramework/DevExpress.ExpressApp.ViewController.
    public class OpenPurchaseReturnController : ViewController
    {
        private SimpleAction _ActionOpenPurchaseReturn;

        public OpenPurchaseReturnController()
        {
            this.TargetObjectType = typeof(APCN);
            TargetViewNesting = Nesting.Root;
            _ActionOpenPurchaseReturn = new SimpleAction(this, "Open Purchase Return", DevExpress.Persistent.Base.PredefinedCategory.OpenObject);
            // A null FromDocType on the selected row leaves the action disabled.
            _ActionOpenPurchaseReturn.TargetObjectsCriteria = "FromDocType Is Not Null";
            _ActionOpenPurchaseReturn.ImageName = "BO_Person";
            _ActionOpenPurchaseReturn.SelectionDependencyType = SelectionDependencyType.RequireSingleObject;
            _ActionOpenPurchaseReturn.Execute += _ActionOpenPurchaseReturn_Execute;
        }

        protected override void UpdateActionActivity(DevExpress.ExpressApp.Actions.ActionBase action)
        {
            base.UpdateActionActivity(action);
            action.Active.SetItemValue("Has Rights", DataManipulationRight.CanNavigate(typeof(APCN), null, ObjectSpace));
        }

        private void _ActionOpenPurchaseReturn_Execute(object sender, DevExpress.ExpressApp.Actions.SimpleActionExecuteEventArgs e)
        {
            // A null key stops here with no view. A non-null key that matches no PurchaseReturns
            // also shows nothing.
            object key = ObjectSpace.GetKeyValue(View.CurrentObject);
            if (key != null)
            {
                IObjectSpace objectSpace = Application.CreateObjectSpace();
                PurchaseReturns purchaseReturn = objectSpace.GetObjectByKey<PurchaseReturns>(key);
                if (purchaseReturn != null)
                    e.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, purchaseReturn, true);
            }
        }

        public SimpleAction ActionOpenPurchaseReturn { get => _ActionOpenPurchaseReturn; }
    }
}
