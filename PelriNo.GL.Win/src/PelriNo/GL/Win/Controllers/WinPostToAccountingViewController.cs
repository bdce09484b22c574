/*
 * When IsPostToAP or IsPostToAR changes on a document that posts to accounting and supports bank
 * charges, the BankChargesAmount editor in the open detail view is reset to zero. The handler is
 * attached to the view's object space on activation and detached on deactivation, so it runs only
 * while this controller is active.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering.Helpers;
using PelriNo.BO.GL;
using PelriNo.Interfaces;
using PelriNo.Base.Win.Editors;

namespace PelriNo.GL.Win.Controllers
{
    public class WinPostToAccountingViewController : ViewController<DetailView>
    {
        public WinPostToAccountingViewController()
        {
            TargetObjectType = typeof(IPostToAccounting);
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            this.ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
        }

        void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            // Only these two property names trigger the reset, and the check below also needs
            // IsPostToAccounting to be true after the change.
            if (e.PropertyName == "IsPostToAP" || e.PropertyName == "IsPostToAR")
            {
                var docObj = View.CurrentObject as IPostToAccounting;
                if (docObj != null && docObj.IsPostToAccounting)
                {
                    if (docObj is ISupportBankCharges)
                    {
                        var item = ((CompositeView)View).FindItem("BankChargesAmount");
                        if (item != null && item.Control != null)
                        {
                            var btnEditor = item.Control as ButtonEditEx;
                            // The zero is written to the editor control, not to the object's
                            // property. Nothing happens if the item has no control yet or the
                            // control is not a ButtonEditEx.
                            if (btnEditor != null) btnEditor.EditValue = 0M;
                        }
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            this.ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
            base.OnDeactivated();
        }
    }
}
