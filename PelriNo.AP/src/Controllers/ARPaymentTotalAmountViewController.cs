/*
 * Makes the TotalAmount field of the view with ID Payment_DetailView_AP editable even when the
 * application model marks it read-only.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;

namespace PelriNo.AP.Controllers
{
    public class ARPaymentTotalAmountViewController : DevExpress.ExpressApp.ViewController<DevExpress.ExpressApp.DetailView>
    {
        public ARPaymentTotalAmountViewController()
        {
            TargetViewId = "Payment_DetailView_AP";
        }

        protected override void OnActivated()
        {
            base.OnActivated();

        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

        }
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

            var editorTotalAmount = View.FindItem("TotalAmount") as PropertyEditor;
            if (editorTotalAmount != null)
                EnableEditor(editorTotalAmount);
        }

        private void EnableEditor(PropertyEditor editorTotalAmount)
        {
            // AllowEdit is a list of keyed flags that must all be true. Removing only the model's
            // entry lifts the model setting, while any other key that disables editing still
            // applies.
            editorTotalAmount.AllowEdit.RemoveItem("Model.AllowEdit");
        }
    }
}
