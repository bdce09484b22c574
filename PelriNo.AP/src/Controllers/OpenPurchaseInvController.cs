/*
 * Adds an Open Purchase Invoice action to root Bills views that opens the purchase document behind
 * the selected bill. The action needs a single selected Bills object with a non-null FromDocType,
 * plus navigation rights for Bills. Execute tries the bill's key first as a PurchaseInvoices key,
 * then as a CashPurchases key, and opens whichever object it finds in a fresh object space.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using PelriNo.BO.AP;
using PelriNo.BO.Purchase;

namespace PelriNo.AP.Controllers
{
    // For more typical usage scenarios, be sure to check out https://docs.devexpress.com/eXpressAppFramework/DevExpress.ExpressApp.ViewController.
    public class OpenPurchaseInvController : ViewController
    {
        private SimpleAction _ActionOpenPurchaseInv;

        public OpenPurchaseInvController()
        {
            this.TargetObjectType = typeof(Bills);
            TargetViewNesting = Nesting.Root;
            _ActionOpenPurchaseInv = new SimpleAction(this, "Open Purchase Invoice", DevExpress.Persistent.Base.PredefinedCategory.OpenObject);
            // The action is disabled for rows whose FromDocType is null.
            _ActionOpenPurchaseInv.TargetObjectsCriteria = "FromDocType Is Not Null";
            _ActionOpenPurchaseInv.ImageName = "BO_Invoice";
            _ActionOpenPurchaseInv.SelectionDependencyType = SelectionDependencyType.RequireSingleObject;
            _ActionOpenPurchaseInv.Execute += _ActionOpenPurchaseInv_Execute;
        }

        protected override void UpdateActionActivity(DevExpress.ExpressApp.Actions.ActionBase action)
        {
            base.UpdateActionActivity(action);
            action.Active.SetItemValue("Has Rights", DataManipulationRight.CanNavigate(typeof(Bills), null, ObjectSpace));
        }


        private void _ActionOpenPurchaseInv_Execute(object sender, DevExpress.ExpressApp.Actions.SimpleActionExecuteEventArgs e)
        {
            object key = ObjectSpace.GetKeyValue(View.CurrentObject);
            if (key != null)
            {
                IObjectSpace objectSpace = Application.CreateObjectSpace();
                // PurchaseInvoices wins whenever it matches the key, because CashPurchases is
                // queried only after this lookup returns null.
                PurchaseInvoices purchInv = objectSpace.GetObjectByKey<PurchaseInvoices>(key);
                if (purchInv != null)
                    e.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, purchInv , true);
                else
                {
                    // When neither lookup finds an object, CreatedView stays unset and no view
                    // opens.
                    CashPurchases cashInv = objectSpace.GetObjectByKey<CashPurchases>(key);
                    if (cashInv != null)
                        e.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, cashInv, true);
                }
            }
        }

        public SimpleAction ActionOpenPurchaseInv { get => _ActionOpenPurchaseInv; }
    }
}
