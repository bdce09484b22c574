/*
 * Adds a "Payment Details" action to views of IKnockoffObject that opens a modal list of matched
 * payment records for the current object's knockoff reference. The knockoff account's SACode picks
 * AR or AP matched data, and any other code shows nothing. The list holds rows where that
 * reference is either the payment or the pay-for side, and the dialog offers only an accept
 * button. The action is active only with read rights and, in root detail views, is disabled for
 * new objects unless the object space is nested.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Xpo;
using PelriNo.Common;
using PelriNo.Interfaces;
using PelriNo.Sys.Interfaces;
using System;

namespace PelriNo.Accounting.Controllers
{
    // BO. names below mean PelriNo.BO, not this part's own BO namespace.
    using BO = PelriNo.BO;

    public class ShowKnockoffDetailsViewController : ViewController
    {
        private SimpleAction _ActionPaymentDetails;

        public ShowKnockoffDetailsViewController()
        {
            TargetObjectType = typeof(IKnockoffObject);

            // Placed in the "Info" category and requires exactly one selected object.
            SimpleAction paymentDetailsActionLocal = new SimpleAction((Controller)this, "Payment Details", "Info");
            paymentDetailsActionLocal.ImageName = "Info";
            paymentDetailsActionLocal.SelectionDependencyType = SelectionDependencyType.RequireSingleObject;
            _ActionPaymentDetails = paymentDetailsActionLocal;
            _ActionPaymentDetails.Execute += new SimpleActionExecuteEventHandler(_ActionShowKnockoffDetails_Execute);
        }

        private void _ActionShowKnockoffDetails_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            IKnockoffObject KnockedOffdetail = base.View.CurrentObject as IKnockoffObject;
            // Nothing is shown when the current object is not an IKnockoffObject or has no
            // KnockoffAccount.
            if (KnockedOffdetail != null && KnockedOffdetail.KnockoffAccount != null)
            {

                Type targetType = null;

                // AR accounts list ARMatchedData and AP accounts list APMatchedData.
                if (KnockedOffdetail.KnockoffAccount.SACode == SAType.AR)
                    targetType = typeof(BO.AR.ARMatchedData);
                else if (KnockedOffdetail.KnockoffAccount.SACode == SAType.AP)
                    targetType = typeof(BO.AP.APMatchedData);

                // Any other SACode leaves targetType null and the action does nothing.
                if (targetType == null) return;

                // The same KnockoffRefId fills both placeholders, matching either side of a match.
                CriteriaOperator displayFilter = CriteriaOperator.Parse("PaymentId = ? Or PayForId = ?", KnockedOffdetail.KnockoffRefId, KnockedOffdetail.KnockoffRefId);

                // The list reuses the current view's ObjectSpace instead of creating a new one.
                IObjectSpace os = ObjectSpace;
                ListView listView = Application.CreateListView(os, targetType, false);
                listView.Caption = "Payment Details";

                // The filter is stored under a named key in the collection's criteria.
                listView.CollectionSource.Criteria["Current Knockoff"] = displayFilter;

                e.ShowViewParameters.CreatedView = listView;
                e.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;

                DialogController dlc = Application.CreateController<DialogController>();
                // The dialog is read-only, so accepting does not commit the object space.
                dlc.SaveOnAccept = false;
                e.ShowViewParameters.Controllers.Add(dlc);

                // The cancel button is hidden, leaving accept as the way to close the dialog.
                dlc.CancelAction.Active["Not necessary"] = false;

                // Sizes the dialog to 900 by 300 only when the application implements
                // ISysaVelApplication.
                dlc.WindowTemplateChanged += (object o, EventArgs evt) =>
                {
                    if (Application is ISysaVelApplication)
                    {
                        (Application as ISysaVelApplication).Resize(dlc.Window.Template as DevExpress.ExpressApp.Templates.IFrameTemplate, 900, 300, true);
                    }
                };
            }
        }

        protected override void UpdateActionActivity(ActionBase action)
        {
            // Activity depends on read rights for the view's type as a whole, not on a particular
            // object.
            bool rights = DataManipulationRight.CanRead(View.ObjectTypeInfo.Type, null, null, null, base.ObjectSpace);
            action.Active.SetItemValue("Has Rights", rights);

            if (base.View is DetailView && base.View.IsRoot)
            {
                // In a root detail view, a new object disables the action unless its object space
                // is nested.
                action.Enabled.SetItemValue("IsCurrentObjectNew", !base.View.ObjectSpace.IsNewObject((object)((DetailView)base.View).CurrentObject) || base.View.ObjectSpace is INestedObjectSpace);
            }
            else
            {
                // Other views drop the key, so a value left by a root detail view does not keep
                // the action disabled.
                action.Enabled.RemoveItem("IsCurrentObjectNew");
            }

            base.UpdateActionActivity(action);
        }
        /// <summary>
        /// Exposes the action so other code can reach it.
        /// </summary>
        public SimpleAction ActionShowPaymentDetails
        {
            get
            {
                return _ActionPaymentDetails;
            }
        }
    }
}
