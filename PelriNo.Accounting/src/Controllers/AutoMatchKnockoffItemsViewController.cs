/*
 * Adds Auto Match and Clear Match edit actions to detail views whose object implements
 * IPaymentOwner. Auto Match passes the work to the owner's AutoMatch. Clear Match calls ClearMatch
 * on each of the owner's knockoff items. Both actions refresh the view afterwards so the
 * recalculated amounts appear. The AP and AR knockoff detail controllers look this controller up
 * in their frame and deactivate it under the keys IsPaymentImport and IsARWriteOff.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Xpo;
using DevExpress.ExpressApp.Editors;
using PelriNo.Interfaces;
using DevExpress.ExpressApp.Utils;
using PelriNo.BO;
using PelriNo.Sys;

namespace PelriNo.Accounting.Controllers
{
    public class AutoMatchKnockoffItemsViewController : ViewController<DetailView>
    {
        private SimpleAction _ActionAutoMatch;
        private SimpleAction _ActionClearMatch;

        public AutoMatchKnockoffItemsViewController()
        {
            TargetObjectType = typeof(IPaymentOwner);
            _ActionAutoMatch = new SimpleAction(this, "Auto Match", PredefinedCategory.Edit);
            _ActionAutoMatch.ToolTip = "Auto match unmatched amount to all transactions";
            _ActionAutoMatch.Execute += _ActionAutoMatch_Execute;


            _ActionClearMatch = new SimpleAction(this, "Clear Match", PredefinedCategory.Edit);
            _ActionClearMatch.ToolTip = "Clear all matched items";
            _ActionClearMatch.Execute += _ActionClearMatch_Execute;
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void OnActivated()
        {
            base.OnActivated();
        }

        void _ActionClearMatch_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            IPaymentOwner paymentOwner = View.CurrentObject as IPaymentOwner;
            if (paymentOwner != null)
            {
                foreach (var item in paymentOwner.KnockoffItems)
                {
                    item.ClearMatch();
                    
                }
            }
            // The refresh runs even when the current object is not a payment owner.
            View.Refresh();
        }

        void _ActionAutoMatch_Execute(object sender, SimpleActionExecuteEventArgs e)
        {

            IPaymentOwner paymentOwner = View.CurrentObject as IPaymentOwner;

            // MatchItems repeats this cast itself, so this check only decides whether MatchItems
            // is called at all.
            if (paymentOwner != null)
                MatchItems();




        }


        private void MatchItems()
        {
            IPaymentOwner paymentOwner = View.CurrentObject as IPaymentOwner;
            if (paymentOwner != null)
            {
                paymentOwner.AutoMatch();
            }
            // Refreshing after AutoMatch redraws the knockoff items with the amounts the owner
            // just assigned.
            View.Refresh();
        }


        /// <summary>
        /// Gives outside code access to the Auto Match action instance; Clear Match has no such
        /// accessor.
        /// </summary>
        public DevExpress.ExpressApp.Actions.SimpleAction ActionAutoMatch
        {
            get { return _ActionAutoMatch; }
        }
    }




}
