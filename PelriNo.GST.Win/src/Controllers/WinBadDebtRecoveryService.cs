/*
 * Windows Forms subclass of BadDebtRecoveryService. Once the ReceiptBDRecover view's controls
 * exist, it makes the BadDebtItems list read-only and deactivates
 * AccountOutstandingItemListViewController in that list's nested frame. It removes that
 * deactivation again on OnDeactivated.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.Base.Win.Helpers;
using PelriNo.BO.Sales;
using PelriNo.GST.Controllers;
using PelriNo.Sys;
using PelriNo.Sys.Interfaces;
using System;
using DevExpress.ExpressApp.Editors;


namespace PelriNo.GST.Win.Controllers
{ 
    public class WinBadDebtRecoveryService : BadDebtRecoveryService
    {
        /// <summary>
        /// Last controller deactivated, kept so OnDeactivated can remove the key it set.
        /// </summary>
        private AccountOutstandingItemListViewController controller;
        protected override void ReceiptBDRecoverControlsCreated()
        {
            base.ReceiptBDRecoverControlsCreated();

            if (ReceiptBDRecover != null)
            {
                ReceiptBDRecover.ControlsCreated += delegate (object s, EventArgs evt)
                {
                    ListPropertyEditor listEditor = ReceiptBDRecover.FindItem("BadDebtItems") as ListPropertyEditor;
                    if (listEditor != null)
                    {
                        // The named AllowEdit key makes the bad-debt item list read-only without
                        // overriding other edit rules.
                        listEditor.AllowEdit.SetItemValue("ReceiptBDItemsRecover", false);

                        // The nested frame may not exist yet, in which case deactivation waits for
                        // the editor's ControlCreated event.
                        if (listEditor.Frame != null)
                            DeactivateAccountOutstandingItemListViewController(listEditor.Frame);
                        else
                            listEditor.ControlCreated += delegate (object s2, EventArgs evt2) { DeactivateAccountOutstandingItemListViewController(listEditor.Frame); };
                    }
                };
            }
        }

        private void DeactivateAccountOutstandingItemListViewController(Frame frame)
        {
            if (frame == null) return;

            controller = frame.GetController<AccountOutstandingItemListViewController>();
            controller?.Active.SetItemValue("ReceiptBDRecover", false);
        }


        protected override void OnDeactivated()
        {
            // Removing the key rather than setting it to true leaves any other deactivation
            // reasons on that controller in force.
            controller?.Active.RemoveItem("ReceiptBDRecover");
            base.OnDeactivated();
        }
    }
}
