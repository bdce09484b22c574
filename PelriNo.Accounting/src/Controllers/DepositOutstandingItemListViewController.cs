/*
 * Abstract base for nested list views of IDepositOutstandingItem objects. It adds a
 * DepositParameter action and takes over the list's process-selected-item event, and both lead
 * only to empty virtual hooks that subclasses fill in. The event handler is attached to the
 * frame's ListViewProcessCurrentObjectController on activation and detached from the same
 * controller on deactivation. GetMaxValidAmt gives subclasses a cap on the amount one row may
 * take, given what the other rows already hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Xpo;
using PelriNo.Interfaces;
using PelriNo.BO;
using PelriNo.Sys;

namespace PelriNo.Accounting.Controllers
{
    public abstract class DepositOutstandingItemListViewController : ViewController<ListView>
    {
        readonly SimpleAction _ActionShowParam;
        private System.ComponentModel.IContainer components = null;
        public DepositOutstandingItemListViewController()
        {
            TargetObjectType = typeof(IDepositOutstandingItem);
            TargetViewNesting = Nesting.Nested;
            _ActionShowParam = new SimpleAction(this, "DepositParameter", "DepositParameter");
            _ActionShowParam.Execute+=new SimpleActionExecuteEventHandler( _ActionShowParam_Execute);
        }

        void _ActionShowParam_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            ShowKnockOffParam(e);
        }
        /// <summary>
        /// Empty hook called by the DepositParameter action; a subclass overrides it to show its
        /// parameters.
        /// </summary>
        protected virtual void ShowKnockOffParam( SimpleActionExecuteEventArgs e)
        {

        }
        protected override void OnActivated()
        {
            base.OnActivated();
            DevExpress.ExpressApp.SystemModule.ListViewProcessCurrentObjectController controller = Frame.GetController<DevExpress.ExpressApp.SystemModule.ListViewProcessCurrentObjectController>();
            if (controller != null) controller.CustomProcessSelectedItem += controller_CustomProcessSelectedItem;
        }

        protected override void OnDeactivated()
        {
            DevExpress.ExpressApp.SystemModule.ListViewProcessCurrentObjectController controller = Frame.GetController<DevExpress.ExpressApp.SystemModule.ListViewProcessCurrentObjectController>();
            if (controller != null) controller.CustomProcessSelectedItem -= controller_CustomProcessSelectedItem;
            base.OnDeactivated();
        }

        void controller_CustomProcessSelectedItem(object sender, DevExpress.ExpressApp.SystemModule.CustomProcessListViewSelectedItemEventArgs e)
        {
            ProccessCurrentItem(e);
            // Setting Handled stops the controller's default processing of the selected item, even
            // when the override does nothing.
            e.Handled = true;
        }
        protected virtual void ProccessCurrentItem(DevExpress.ExpressApp.SystemModule.CustomProcessListViewSelectedItemEventArgs e)
        {

        }
        /// <summary>
        /// Returns the smaller of the item's Outstanding and its InvAmount minus the TakenAmt of
        /// every other row in the list. Example: Outstanding 300, InvAmount 1000 and other rows
        /// taking 800 give min(300, 200) = 200. The result goes negative once the other rows take
        /// more than InvAmount. The view's collection source must be a PropertyCollectionSource.
        /// </summary>
        protected decimal GetMaxValidAmt(IDepositOutstandingItem item)
        {
            var ps = View.CollectionSource as PropertyCollectionSource;
            decimal itemOutstanding = item.Outstanding;
            decimal itemInvAmount = item.InvAmount;
            // Rows are compared by reference, so only this exact object is left out of the sum.
            decimal otherItemTakenAmount = (ps.List.OfType<IDepositOutstandingItem>().Where(o => o != item).Sum(o => o.TakenAmt));
            decimal maxAmt = itemInvAmount - otherItemTakenAmount;
            return Math.Min(itemOutstanding, maxAmt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
