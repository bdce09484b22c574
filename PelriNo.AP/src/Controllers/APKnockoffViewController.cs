/*
 * Keeps an AP batch knockoff view's amounts in step while payments are matched against bills, and
 * finishes work that the object space commit does not do itself. Before a commit, the Committing
 * handler scans the APMatchedData rows about to be saved, notes journal-detail payments and
 * computes each bill's new paid total. After the commit, the Committed handler writes those totals
 * with SQL, posts the noted journals to GL in a separate unit of work and triggers a refresh. The
 * two lists are shared by these handlers, and a refresh counter lets only one refresh through
 * until a reload resets it.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using PelriNo.AP;
using PelriNo.BO.AP;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.Purchase;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Sys;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.AP.Controllers
{
    public class APKnockoffViewController : ViewController
    {
        /// <summary>
        /// Counts refreshes since the last reload. Refreshing cancels any refresh after the first,
        /// and Reloaded sets the count back to 0 once it has updated a current knockoff.
        /// </summary>
        private int _RefreshCount = 0;
        private RefreshController _RefreshController { get { return Frame.GetController<RefreshController>(); } }
        /// <summary>
        /// Journal-detail payments found among the matched rows in Committing. Committed and
        /// ObjectSaving use each one's KnockoffRefId to load its JournalDetail.
        /// </summary>
        private List<Interfaces.IPayment> _JournalPaymentList = new List<Interfaces.IPayment>();
        /// <summary>
        /// Holds the table name, the bill Id as a string and the new TotalPaid. Entries are queued
        /// in Committing and run as UPDATE statements in Committed.
        /// </summary>
        private List<Tuple<string, string, decimal>> _PendingTotalPaidUpdates = new List<Tuple<string, string, decimal>>();

        public APKnockoffViewController()
            : base()
        {
            TargetObjectType = typeof(APBatchKnockoff);
        }

        protected override void OnDeactivated()
        {
            // Detaches every handler that OnActivated attached, so none of them run after the
            // controller is deactivated.
            ObjectSpace.Committing -= ObjectSpace_Committing;
            ObjectSpace.Reloaded -= ObjectSpace_Reloaded;
            ObjectSpace.Refreshing -= ObjectSpace_Refreshing;
            ObjectSpace.Committed -= ObjectSpace_Committed;
            ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
            ObjectSpace.ObjectSaving -= ObjectSpace_ObjectSaving;

            APBatchKnockoff batchKnockoff = View.CurrentObject as APBatchKnockoff;

            if (batchKnockoff != null)
                batchKnockoff.PropertyChanged -= Ap_PropertyChanged;

            base.OnDeactivated();
        }

        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            Session objectSpaceSession = ((XPObjectSpace)ObjectSpace).Session;
            // Runs only after the main commit has succeeded. The value and id are passed as
            // parameters; the table name comes from the queue, which Committing fills only with
            // "Bills" or "PurchaseInvoices".
            foreach (var update in _PendingTotalPaidUpdates)
                objectSpaceSession.ExecuteNonQuery($"UPDATE {update.Item1} SET TotalPaid = @totalPaid WHERE Id = @id",
                                                   new string[] { "totalPaid", "id" },
                                                   new object[] { update.Item3, update.Item2 });
            // Emptied so that a later commit does not repeat these updates.
            _PendingTotalPaidUpdates.Clear();

            // A separate unit of work on the same data layer reads the journal details as they now
            // stand in the database.
            using (var uow = new UnitOfWork(objectSpaceSession.DataLayer))
            {
                foreach (var item in _JournalPaymentList)
                {
                    JournalDetail journalDetail = uow.GetObjectByKey<JournalDetail>(item.KnockoffRefId);
                    // Reloads the knockoff values on the detail before its journal is posted with
                    // the flag set to true.
                    journalDetail.ReadKnockoffObjectValues();
                    GLPostingHelper.PostDocToGL(uow, journalDetail.Journal, true);
                }
                uow.CommitChanges();
                _JournalPaymentList.Clear();
            }


            // The Refreshing handler lets this refresh through only if it is the first since the
            // last reload.
            if (_RefreshController != null)
                _RefreshController.RefreshAction.DoExecute();
        }

        protected override void OnActivated()
        {
            // Committing fills the lists that Committed and ObjectSaving later read.
            ObjectSpace.Committing += ObjectSpace_Committing;
            ObjectSpace.Committed += ObjectSpace_Committed;
            ObjectSpace.Reloaded += ObjectSpace_Reloaded;
            ObjectSpace.Refreshing += ObjectSpace_Refreshing;
            ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;
            ObjectSpace.ObjectSaving += ObjectSpace_ObjectSaving;

            APBatchKnockoff batchKnockoff = View.CurrentObject as APBatchKnockoff;

            if (batchKnockoff != null)
                batchKnockoff.PropertyChanged += Ap_PropertyChanged;

            base.OnActivated();
        }

        private void ObjectSpace_Refreshing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _RefreshCount += 1;
            // The first refresh makes the count 1 and goes ahead. A second refresh before any
            // reload makes it 2 and is cancelled.
            if (_RefreshCount > 1)
                e.Cancel = true;
        }

        private void ObjectSpace_Committing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var data = View.CurrentObject as APBatchKnockoff;

            if (data != null)
            {
                // Cleared first so that entries from an earlier commit attempt do not carry over.
                _JournalPaymentList.Clear();
                _PendingTotalPaidUpdates.Clear();

                // Only matched rows that this object space is about to save are considered.
                var added = ObjectSpace.GetObjectsToSave(false).OfType<APMatchedData>();
                List<APMatchedData> matchedItems = added.ToList();

                foreach (var item in matchedItems)
                {
                    IPayFor payFor = item.GetPayForObject();
                    IPayment payment = item.GetPaymentObject();
                    if (payment is JournalDetail)
                    {
                        // Contains compares the same payment object, so several matched rows for
                        // one payment add it only once.
                        if (!_JournalPaymentList.Contains(payment))
                            _JournalPaymentList.Add(payment);
                    }
                }

                // Groups the rows by bill code. For example, two rows for B1 with payments 100 and
                // 50 and withholding tax of 2 and 1 give Payment 150, PaymentWtax 3, and both
                // payment ids.
                var result = matchedItems
                               .GroupBy(o => o.PayForCode)
                               .Select(g => new
                               {
                                   PayForCode = g.Key,
                                   PayForType = g.Max(a => a.PayForType),
                                   Payment = matchedItems.Where(a => a.PayForCode == g.Key).Sum(a => a.Payment),
                                   PaymentWtax = matchedItems.Where(a => a.PayForCode == g.Key).Sum(a => a.APMatchedDataByWTax.Sum(b => b.WTaxAmount)),
                                   PaymentIds = matchedItems.Where(a => a.PayForCode == g.Key).Select(a => a.PaymentId.ToString()).ToArray()
                               });

                foreach (var item in result)
                {
                    Session objectSpaceSession = ((XPObjectSpace)ObjectSpace).Session;
                    List<string> tableNames = new List<string>();
                    string Id = "";
                    decimal TotalPayment = 0;

                    // Only BIL groups get a total. For other types tableNames stays empty.
                    if (item.PayForType == "BIL")
                    {
                        tableNames.Add("Bills");
                        Bills bill = objectSpaceSession.Query<Bills>()
                                                       .FirstOrDefault(a => a.DocCode == item.PayForCode);
                        // A purchase invoice with the same Id as the bill also receives the same
                        // TotalPaid.
                        PurchaseInvoices purchaseInvoice = objectSpaceSession.Query<PurchaseInvoices>()
                                                                             .FirstOrDefault(a => a.Id == bill.Id);
                        if (purchaseInvoice != null)
                            tableNames.Add("PurchaseInvoices");

                        Id = bill.Id.ToString();
                        TotalPayment = item.Payment;
                        // When the country code is PH, withholding tax counts toward the amount
                        // paid.
                        if (GlobalData.CountryCode == "PH")
                            TotalPayment += item.PaymentWtax;

                        // Adds matches already stored for this bill from other payments. Ids from
                        // this commit are excluded, so they are not counted twice. For example,
                        // 150 from this commit plus 200 stored gives 350, before tax.
                        List<APMatchedData> SubMatchedItems = objectSpaceSession.Query<APMatchedData>()
                                                                                 .Where(a => a.PayForId == bill.Id &&
                                                                                             !item.PaymentIds.Contains(a.PaymentId.ToString()))
                                                                                 .ToList();

                        TotalPayment += SubMatchedItems.Sum(a => a.Payment);
                        if (GlobalData.CountryCode == "PH")
                            TotalPayment += SubMatchedItems.Sum(a => a.APMatchedDataByWTax.Sum(b => b.WTaxAmount));

                    }

                    foreach (var tableName in tableNames)
                    {
                        // Each bill's TotalPaid is queued here and written by raw SQL once the
                        // commit has succeeded. When the type is not BIL, tableNames stays empty and
                        // nothing is updated.
                        _PendingTotalPaidUpdates.Add(Tuple.Create(tableName, Id, TotalPayment));
                    }
                }
            }
        }

        private void ObjectSpace_ObjectSaving(object sender, ObjectManipulatingEventArgs e)
        {
            // Runs for each object being saved, and calls GetClearDateToUpdate for the journal of
            // each noted payment whose detail is found.
            if (e.Object != null)
            {
                Session objectSpaceSession = ((XPObjectSpace)ObjectSpace).Session;
                using (var uow = new UnitOfWork(objectSpaceSession.DataLayer))
                {
                    foreach (IPayment item in _JournalPaymentList)
                    {
                        JournalDetail journalDetail = uow.GetObjectByKey<JournalDetail>(item.KnockoffRefId);
                        if (journalDetail != null)
                        {
                            BankReconciliationHelper.GetClearDateToUpdate(journalDetail.Journal.Id);
                        }
                    }

                    uow.CommitChanges();
                }
            }
        }

        private void ObjectSpace_Reloaded(object sender, EventArgs e)
        {
            // Acts only on the single refresh that Refreshing allowed.
            if (_RefreshCount <= 1)
            {
                var batchKnockoff = View.CurrentObject as APBatchKnockoff;

                if (batchKnockoff != null)
                {
                    // Reassigns the creditor from the reloaded object space. When there is no
                    // creditor, RefreshData is called instead.
                    if (batchKnockoff.Creditor != null)
                        batchKnockoff.Creditor = (sender as IObjectSpace).GetObject(batchKnockoff.Creditor);
                    else
                        batchKnockoff.RefreshData();

                    _RefreshCount = 0;
                }
            }
        }

        private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
        {
            if (e.PropertyName == "Payment")
            {
                var batchKnockoff = View.CurrentObject as APBatchKnockoff;

                if (batchKnockoff != null)
                    batchKnockoff.UnmatchedAmountToDisplay = batchKnockoff.UnmatchedAmountToDisplay + (decimal)e.OldValue - (decimal)e.NewValue;

                View.Refresh();
            }
        }

        void Ap_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A new creditor means a new set of items, so the displayed amount is recomputed from
            // scratch rather than adjusted.
            if (e.PropertyName == "Creditor")
                UpdateUnmatchedAmountToDisplay();
        }

        private void UpdateUnmatchedAmountToDisplay()
        {
            var batchKnockoff = View.CurrentObject as APBatchKnockoff;
            // Sums UnmatchedAmount over all items. An empty item list gives 0.
            batchKnockoff.UnmatchedAmountToDisplay = batchKnockoff.BatchKnockoffItems.Sum(o => o.UnmatchedAmount);
        }
    }
}
