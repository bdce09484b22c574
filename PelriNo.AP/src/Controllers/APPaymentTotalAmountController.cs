/*
 * Recalculates the payment shown in a detail view whenever a change reported by its object space
 * names the payment method property. The handler is attached when the controller activates and
 * detached when it deactivates, so recalculation happens only while the view is active.
 */
using PelriNo.BO.GL;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using System.Xml.Serialization;
using PelriNo.Base;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.Data.Filtering;
using PelriNo.BO.Maint;
using DevExpress.ExpressApp.Model;
using Xpand.Persistent.BaseImpl;
using Xpand.Persistent.Base.General.Model.Properties;
using PelriNo.BO.AP;
using DevExpress.ExpressApp.CloneObject;
using PelriNo.BO.SharedPart;
using PelriNo.Common;
using PelriNo.Calculators;
using PelriNo.Interfaces;
using DevExpress.Xpo.DB;

namespace PelriNo.AP.Controllers
{
    /// <summary>
    /// Recalculates a payment when its payment method changes.
    /// </summary>
    public class APPaymentTotalAmountController : ObjectViewController<DetailView, APPayment>
    {
        public APPaymentTotalAmountController()
           
        {
        }

        #region APPayment Events

        protected override void OnActivated()
        {
            base.OnActivated();
            // Only changes raised by this view's object space reach the handler.
            ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            var apPayment = View.CurrentObject as APPayment;
            // The check covers any changed object in this object space, but the recalculation
            // always runs on the payment shown in the view.
            if (e.PropertyName == "PaymentMethodMaintenance")
            { 
               // A new evaluator is created for each matching change, so nothing is carried from
               // one recalculation to the next.
               ObjectEvaluator evaluator = new ObjectEvaluator();
               evaluator.Recalculate(apPayment);
            }
           
        }
        protected override void OnDeactivated()
        {
            // Unsubscribing matches the subscription in OnActivated, so the object space no longer
            // calls into this controller once it is deactivated.
            ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
            base.OnDeactivated();
        }

        #endregion
    }
}
