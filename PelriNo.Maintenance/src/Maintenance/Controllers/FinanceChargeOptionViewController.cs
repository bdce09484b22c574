/*
 * Ties the enabled state of the CalculateLatePaymentChargesFrom radio group to the
 * LatePaymentCharges flag of a FinanceChargeOptions detail view. Both handlers are attached only
 * when the application implements ISysaVelApplication. One reruns the check when the shown object
 * changes, the other when LatePaymentCharges is edited. Each handler creates the editor control if
 * it does not exist yet, so the state can be set before the view is drawn.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Validation;
using System.Windows.Forms;

namespace PelriNo.Maintenance.Controllers
{
    public class FinanceChargeOptionViewController : ViewController<DetailView>
    {
        public FinanceChargeOptionViewController()
        {
            TargetObjectType = typeof(BO.Maint.FinanceChargeOptions);
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            if (Application is Sys.Interfaces.ISysaVelApplication)
            {
                View.ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
                View.CurrentObjectChanged += View_CurrentObjectChanged;
            }
        }

        private void View_CurrentObjectChanged(object sender, EventArgs e)
        {
            // This is a direct cast, so the view is expected to hold a FinanceChargeOptions
            // object.
            BO.Maint.FinanceChargeOptions currentObject = (BO.Maint.FinanceChargeOptions)View.CurrentObject;
            PropertyEditor customsItem = View.FindItem("CalculateLatePaymentChargesFrom") as PropertyEditor;
            if (customsItem != null)
            {
                if (customsItem.Control == null) customsItem.CreateControl();
                // If the editor renders anything other than a RadioGroup, the cast yields null and
                // the enabled state is left alone.
                DevExpress.XtraEditors.RadioGroup ctrl = (customsItem.Control as DevExpress.XtraEditors.RadioGroup);
                if (ctrl != null)
                {
                    if (currentObject.LatePaymentCharges) ctrl.Enabled = true;
                    else ctrl.Enabled = false;
                }
            }
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            // Changes to any other property, on any object in the object space, are ignored.
            if (e.PropertyName == "LatePaymentCharges")
            {
                BO.Maint.FinanceChargeOptions currentObject = (BO.Maint.FinanceChargeOptions)View.CurrentObject;
                PropertyEditor customsItem = View.FindItem("CalculateLatePaymentChargesFrom") as PropertyEditor;
                if (customsItem != null)
                {
                    if (customsItem.Control == null) customsItem.CreateControl();
                    DevExpress.XtraEditors.RadioGroup ctrl = (customsItem.Control as DevExpress.XtraEditors.RadioGroup);
                    if (ctrl != null)
                    {
                        if (currentObject.LatePaymentCharges) ctrl.Enabled = true;
                        else ctrl.Enabled = false;
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Uses the same condition as OnActivated, so only handlers that were attached are
            // removed.
            if (Application is Sys.Interfaces.ISysaVelApplication)
            {
                View.ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
                View.CurrentObjectChanged -= View_CurrentObjectChanged;
            }
        }
    }
}
