/*
 * Carries bank reconciliation clear dates across a save of objects that support bank
 * reconciliation. On Committing it records the clear date of the current bank reconciliation,
 * keyed by object Id, for each object that reports UpdateBankReconNeeded. On ObjectSaving, each
 * BankReconciliation being saved and not deleted gets the date recorded for its DocumentId. On
 * Committed, the recorded dates and the helper's pending list are cleared. This relies on
 * Committing firing before any object is saved.
 */
using System;
using System.Data.SqlClient;
using DevExpress.Xpo.DB;
using DevExpress.Xpo;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using System.ComponentModel;
using DevExpress.ExpressApp.Xpo;
using PelriNo.Interfaces;
using PelriNo.BO.GL;

namespace PelriNo.AP.Controllers
{
    public class APPaymentUpdateBankRecon : ViewController
    {
        /// <summary>
        /// Maps a document Id to the clear date captured for it; null is kept when the document had
        /// no bank reconciliation.
        /// </summary>
        private Dictionary<Guid, DateTime?> items = new Dictionary<Guid, DateTime?>();

        public APPaymentUpdateBankRecon()
        {
            TargetObjectType = typeof(ISupportBankReconAP);
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            ObjectSpace.Committing += new EventHandler<CancelEventArgs>(ObjectSpace_Committing);
            ObjectSpace.ObjectSaving += new EventHandler<DevExpress.ExpressApp.ObjectManipulatingEventArgs>(ObjectSpace_ObjectSaving);
            ObjectSpace.Committed += new EventHandler(ObjectSpace_Committed);
        }

        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            BankReconciliationHelper.ClearBankReconToUpdate();
            items.Clear();
        }

        private void ObjectSpace_ObjectSaving(object sender, DevExpress.ExpressApp.ObjectManipulatingEventArgs e)
        {
            // A reconciliation whose DocumentId was not captured gets a null ClearDate.
            if (e.Object is BankReconciliation && !(e.Object as BankReconciliation).IsDeleted)
            {
                (e.Object as BankReconciliation).ClearDate = items.ContainsKey((e.Object as BankReconciliation).DocumentId) 
                                                                ? items[(e.Object as BankReconciliation).DocumentId] : null as DateTime?;
            }
        }

        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {
            if (View is ListView)
            {
                // In a list view, only the selected objects of the list view that owns the
                // committing object space are captured.
                if (((XPObjectSpace)sender).Owner is ListView view)
                {
                    foreach (ISupportBankRecon payment in view.SelectedObjects)
                    {
                        // The first date captured for an Id wins. The dictionary is emptied only
                        // after a successful commit, so after a failed commit the earlier value
                        // stays.
                        if (!items.ContainsKey(payment.Id) && payment.UpdateBankReconNeeded)
                            items.Add(payment.Id, payment.BankRecon?.ClearDate);
                    }
                }
            }
            else
            {
                if ((View.CurrentObject as ISupportBankRecon).UpdateBankReconNeeded)
                {
                    var id = (View.CurrentObject as ISupportBankRecon).Id;
                    if (!items.ContainsKey(id))
                        items.Add(id, (View.CurrentObject as ISupportBankRecon).BankRecon?.ClearDate);
                }
            }
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.Committing -= new EventHandler<CancelEventArgs>(ObjectSpace_Committing);
            ObjectSpace.ObjectSaving -= new EventHandler<DevExpress.ExpressApp.ObjectManipulatingEventArgs>(ObjectSpace_ObjectSaving);
            ObjectSpace.Committed -= new EventHandler(ObjectSpace_Committed);
            base.OnDeactivated();
        }
    }
}
