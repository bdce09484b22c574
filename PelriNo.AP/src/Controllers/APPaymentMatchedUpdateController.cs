/*
 * Keeps the TotalPaid column of bills, and of purchase invoices sharing a bill's Id, in line with
 * an AP payment's knockoff matches. Just before commit, ObjectSpace_Committing recomputes a total
 * for each bill this payment touches and queues (table, Id, total) entries in
 * _PendingTotalPaidUpdates. After a successful commit, ObjectSpace_Committed writes those entries
 * with parameterized UPDATE statements and empties the queue. Only items with PayForType "BIL"
 * produce entries. Both handlers are attached while the view is active and detached on
 * deactivation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Security.Strategy;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.Base;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.Sys;
using PelriNo.BO.Purchase;

namespace PelriNo.AP.Controllers
{
    public class APPaymentMatchedUpdateController : ViewController<DetailView>
    {
        /// <summary>
        /// Each entry holds a table name, the bill Id as text and the new TotalPaid. Entries are
        /// filled during Committing and drained in Committed.
        /// </summary>
        private List<Tuple<string, string, decimal>> _PendingTotalPaidUpdates = new List<Tuple<string, string, decimal>>();

        public APPaymentMatchedUpdateController()
        {
            TargetObjectType = typeof(APPayment);
        }


        protected override void OnActivated()
        {
            base.OnActivated();

            ObjectSpace.Committing += ObjectSpace_Committing;
            ObjectSpace.Committed += ObjectSpace_Committed;
        }

        protected override void OnDeactivated()
        {
            ObjectSpace.Committing -= ObjectSpace_Committing;
            ObjectSpace.Committed -= ObjectSpace_Committed;
            base.OnDeactivated();
        }

        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            Session session = ((XPObjectSpace)ObjectSpace).Session;
            // The table name is formatted into the SQL while the values go in as parameters; the
            // queued table is one of the two fixed names added in Committing.
            foreach (var update in _PendingTotalPaidUpdates)
                session.ExecuteNonQuery(String.Format("UPDATE {0} SET TotalPaid = @TotalPaid WHERE Id = @Id", update.Item1),
                                        new string[] { "@TotalPaid", "@Id" },
                                        new object[] { update.Item3, update.Item2 });
            // Clearing stops entries from being replayed on a later commit in the same view.
            _PendingTotalPaidUpdates.Clear();
        }

        private void ObjectSpace_Committing(object sender, CancelEventArgs e)
        {

            // Updates are queued here and run as raw SQL on the same session once the commit has
            // succeeded, rather than going through XPO objects.
            Session session = ((XPObjectSpace)ObjectSpace).Session;
            // Starts from an empty queue, so entries left by a commit whose Committed event did
            // not run are dropped.
            _PendingTotalPaidUpdates.Clear();
            APPayment apPayment = View.CurrentObject as APPayment;

            // First pass: items ticked as matched, whose bill total must include this payment's
            // amount.
            var items = apPayment.APMatch.KnockoffItems.Where(a => a.Match).ToList();
            foreach(var match in items)
            {
                var strTables = new List<string>();
                string id = "";
                decimal xTotalPaid = 0;

                if (match.PayForType == "BIL")
                {
                    strTables.Add("Bills");

                    var bill = session.Query<Bills>().Where(a => a.DocCode == match.PayForCode).FirstOrDefault();

                    // A purchase invoice with the same Id as the bill is given the same TotalPaid.
                    var purchaseInvoice = session.Query<PurchaseInvoices>().Where(a => a.Id == bill.Id).FirstOrDefault();
                    if (purchaseInvoice != null)
                        strTables.Add("PurchaseInvoices");


                    id = bill.Id.ToString();

                    // Total is this item's Payment, plus its withholding tax in PH, plus the other
                    // payments' matched amounts for the bill and, in PH, their withholding tax;
                    // e.g. 100 + 2 + 300 + 6 = 408. Stored match rows of this payment are
                    // excluded, so its new amount is not counted twice.
                    xTotalPaid = match.Payment;
                    if (GlobalData.CountryCode == "PH")
                        xTotalPaid = xTotalPaid + match.PayForWTaxAmount;

                    var matched = session.Query<APMatchedData>().Where(a => a.PayForId == bill.Id && a.PaymentId != apPayment.Id).ToList();
                    xTotalPaid = xTotalPaid + matched.Sum(a => a.Payment);

                    if (GlobalData.CountryCode == "PH")
                        xTotalPaid = xTotalPaid + matched.Sum(a => a.APMatchedDataByWTax.Sum(b => b.WTaxAmount));


                    foreach (string str in strTables)
                        _PendingTotalPaidUpdates.Add(Tuple.Create(str, id, xTotalPaid));
                }
            }

            
            // Second pass: match rows already stored for this payment whose knockoff item is now
            // unticked.
            var matches = new XPCollection<APMatchedData>(session, new BinaryOperator("PaymentId", apPayment.Id));
            foreach (APMatchedData match in matches)
            {

                // A row is processed only when an item with the same PayForCode and PayForType has
                // Match not true. Rows still matched were covered in the first pass and are
                // skipped.
                var item = apPayment.APMatch.KnockoffItems.Where(a => apPayment.Id == match.PaymentId && a.PayForCode == match.PayForCode && a.PayForType == match.PayForType && a.Match != true).FirstOrDefault();
                if (item == null)
                    continue;
                
                var strTables = new List<string>();
                string id = "";
                decimal xTotalPaid = 0;

                if (match.PayForType == "BIL")
                {
                    strTables.Add("Bills");

                    var bill = session.Query<Bills>().Where(a => a.DocCode == match.PayForCode).FirstOrDefault();

                    var purchaseInvoice = session.Query<PurchaseInvoices>().Where(a => a.Id == bill.Id).FirstOrDefault();
                    if (purchaseInvoice != null)
                        strTables.Add("PurchaseInvoices");


                    id = bill.Id.ToString();

                    var matched = session.Query<APMatchedData>().Where(a => a.PayForId == bill.Id && a.PaymentId != apPayment.Id).ToList();
                    // Without this payment's share, the total is only the other payments' amounts,
                    // plus their withholding tax in PH; e.g. 300 + 6 = 306.
                    xTotalPaid = matched.Sum(a => a.Payment);

                    if (GlobalData.CountryCode == "PH")
                        xTotalPaid = xTotalPaid + matched.Sum(a => a.APMatchedDataByWTax.Sum(b => b.WTaxAmount));


                    foreach (string str in strTables)
                        _PendingTotalPaidUpdates.Add(Tuple.Create(str, id, xTotalPaid));
                }
            }

        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }

        private void EnableEditor(DevExpress.ExpressApp.Editors.PropertyEditor editorTotalAmount)
        {
            // Removes the "Model.AllowEdit" entry from the editor's AllowEdit list, so the model
            // setting no longer counts toward whether the editor is editable.
            editorTotalAmount.AllowEdit.RemoveItem("Model.AllowEdit");
        }

    }
}
