/*
 * Customises list views of IBatchKnockoffItem objects. Opening a row shows the pay document by its
 * Id instead of the default detail view. When a BatchKnockoffItem becomes current without a loaded
 * Knockoff, its knockoff data is loaded between overridable StartSplash/StopSplash hooks and the
 * view is refreshed. A Remark change on the current item is then copied to every knockoff detail
 * item's ARRemark. OnActivated subscribes both handlers and OnDeactivated removes them.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.Sys;
using PelriNo.Sys.Helpers;
using System;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.Accounting.Controllers
{
    public class BatchKnockoffItemListViewController : ViewController
    {
        public BatchKnockoffItemListViewController()
        {
            // Activates only for views whose objects implement IBatchKnockoffItem.
            TargetObjectType = typeof(IBatchKnockoffItem);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            View.CurrentObjectChanged += View_CurrentObjectChanged;
            // The process-current-object controller may not be in this frame, so the hook is
            // attached only when it exists.
            ListViewProcessCurrentObjectController controller = Frame.GetController<ListViewProcessCurrentObjectController>();
            if (controller != null)
                controller.CustomProcessSelectedItem += controller_CustomProcessSelectedItem;
        }

        protected override void OnDeactivated()
        {
            View.CurrentObjectChanged -= View_CurrentObjectChanged;
            // Mirrors OnActivated so handlers are not left attached after the view is deactivated.
            ListViewProcessCurrentObjectController controller = Frame.GetController<ListViewProcessCurrentObjectController>();
            if (controller != null)
                controller.CustomProcessSelectedItem -= controller_CustomProcessSelectedItem;

            base.OnDeactivated();
        }

        private void controller_CustomProcessSelectedItem(object sender, CustomProcessListViewSelectedItemEventArgs e)
        {
            // Handled is set before any checks, so the default open behaviour is suppressed even
            // when nothing is shown below.
            e.Handled = true;

            IBatchKnockoffItem batchKnockoffItem = e.InnerArgs.CurrentObject as IBatchKnockoffItem;
            // A document is shown only when the current row is an IBatchKnockoffItem whose Pay has
            // a Doc.
            if (batchKnockoffItem != null && batchKnockoffItem.Pay.Doc != null)
            {
                ViewHelper.ShowDocumentByKey(batchKnockoffItem.Pay.Doc.Id);
            }
        }

        void View_CurrentObjectChanged(object sender, EventArgs e)
        {
            BatchKnockoffItem item = View.CurrentObject as BatchKnockoffItem;

            if (item != null)
            {
                // Knockoff data is loaded lazily, only when an item without a Knockoff becomes
                // current.
                if (item.Knockoff == null)
                {
                    try
                    {
                        // The finally block makes StopSplash run even if GetKnockoff or Refresh
                        // throws.
                        StartSplash();

                        // from temp batchKnockoffItem use with UI items as we may change the knockoffItems too much during editing 
                        Application.UpdateStatus("BatchKnockoffItem Refresh Data", "Please Wait", "Processing knock off data...");
                        item.GetKnockoff();
                        // Refreshes so the list shows the data GetKnockoff loaded.
                        base.View.Refresh();
                    }
                    finally
                    {
                        StopSplash();
                    }
                }
                // Each newly current item is watched so later Remark edits reach its detail items.
                item.PropertyChanged += Obj_PropertyChanged;
            }
        }

        void Obj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Remark changes matter, and the item is read from View.CurrentObject, not from
            // sender.
            if (e.PropertyName == nameof(BatchKnockoffItem.Remark))
            {
                BatchKnockoffItem kitem = View.CurrentObject as BatchKnockoffItem;
                // Nothing is copied when the knockoff is not loaded or has no items.
                if(kitem.Knockoff != null && kitem.Knockoff.KnockoffItems.Count > 0)
                {
                    foreach (KnockoffDetailItem kDetailItem in kitem.Knockoff.KnockoffItems)
                    {
                        kDetailItem.ARRemark = kitem.Remark;
                    }
                }
            }
        }

        /// <summary>
        /// No-op hooks that a derived controller can override to show and hide a progress display.
        /// </summary>
        protected virtual void StartSplash()
        {
        }

        protected virtual void StopSplash()
        {
        }
    }
}
