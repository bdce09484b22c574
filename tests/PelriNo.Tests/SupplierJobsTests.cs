/*
 * Tests supplier jobs by driving the started program through detail views, list views, controller
 * actions, dialogs and report previews, then checking what is stored. Each test calls Start, which
 * extends the shared setup with forex gain and loss accounts on the local currency, a bank
 * account, a purchases account and one committed creditor. Bill builds and commits a one-line bill
 * for that creditor. Results are mostly read back through a new object space, so stored values are
 * compared rather than objects still held in memory. PreviewRows catches a report preview's grid
 * with a timer, and ResultListUnderMouse shows a result row in a grid and puts the cursor on one
 * of its cells. Tests that set the global country code to PH reset it to null in a finally block,
 * because that provider is static global state read by every later test.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.AP;
using PelriNo.BO.AP;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so these fields and the inherited ones come from
    /// that test's own Start call.
    /// </summary>
    public class SupplierJobsTests : ProgramTests
    {
        /// <summary>
        /// bank is the account that payments are paid from, and purchases is the account on every
        /// bill line that Bill makes.
        /// </summary>
        GLAccount bank, purchases;
        /// <summary>
        /// The one supplier that every test starts with. It is committed by Start with its own
        /// control account and its own term.
        /// </summary>
        Creditors creditor;

        /// <summary>
        /// base.Start must run first, because Account reads the inherited local currency and
        /// account type that it sets.
        /// </summary>
        protected override IObjectSpace Start()
        {
            IObjectSpace os = base.Start();
            // Both forex accounts are made through Account, so like every account here they carry
            // the local currency and the current assets type.
            local.ForexGainAccount = Account(os, "530-000");
            local.ForexLossAccount = Account(os, "930-000");
            bank = Account(os, "310-000"); purchases = Account(os, "610-000");
            Terms term = os.CreateObject<Terms>();
            term.Term = "30 Days"; term.Description = "30 days";
            creditor = os.CreateObject<Creditors>();
            creditor.CompanyName = "First Supplier";
            // The creditor is given its control account, currency and term before the single
            // commit below.
            creditor.ControlAccount = Account(os, "400-000"); creditor.Currency = local; creditor.Term = term;
            // A single commit stores all of the setup, so each object has a key that tests can
            // look up by Id in a new object space.
            os.CommitChanges();
            return os;
        }

        /// <summary>
        /// Commits the whole object space, not only the bill, so any change still pending in os is
        /// saved with it.
        /// </summary>
        Bills Bill(IObjectSpace os, decimal amount)
        {
            Bills bill = os.CreateObject<Bills>();
            bill.Creditor = creditor;
            BillDetails line = os.CreateObject<BillDetails>();
            // The line is added to the bill before its account and amount are set, the same order
            // the base class's Line helper uses.
            bill.Details.Add(line);
            line.GLAccount = purchases; line.Amount = amount;
            os.CommitChanges();
            return bill;
        }

        /// <summary>
        /// One payment of 120 is matched as 100 to the first bill and 20 to the second. It is then
        /// edited to 130 with 30 on the second bill. After each save it must keep exactly one
        /// detail line.
        /// </summary>
        [Fact]
        public void PayBillKeepsOnePaymentLineAndMatchingUpdatesTheBillsTotalPaid()
        {
            IObjectSpace os = Start();
            Bills first = Bill(os, 100m), second = Bill(os, 50m);
            APPayment payment = os.CreateObject<APPayment>();
            // The detail view is opened before the payment is filled in, so its view and
            // controllers are in place while the fields change, as when a user types them.
            OpenDetailView(application, os, payment);
            payment.Creditor = creditor; payment.GLAccount = bank; payment.Amount = 120m;
            // Knock-off items are found by the bill they pay for. Single fails if the match list
            // has no item, or more than one, for that bill.
            payment.APMatch.KnockoffItems.Single(i => i.PayFor == first).Payment = 100m;
            payment.APMatch.KnockoffItems.Single(i => i.PayFor == second).Payment = 20m;
            os.CommitChanges();
            // After the first save, the payment's line on the creditor's GL account holds 120,
            // which is 100 + 20 matched.
            Assert.Equal(120m, payment.Details.Single(d => d.GLAccount == creditor.GLAccount).Amount);

            // The edit gives 100 + 30 = 130. The checks that follow use Single over all details,
            // so any line left over from the first save would fail them.
            payment.Amount = 130m;
            payment.APMatch.KnockoffItems.Single(i => i.PayFor == second).Payment = 30m;
            os.CommitChanges();
            Assert.Equal(130m, payment.Details.Single().Amount);
            Assert.Equal(creditor.GLAccount, payment.Details.Single().GLAccount);

            // The knock-off's UPDATE is read back by a new object space.
            IObjectSpace fresh = application.CreateObjectSpace();
            // The second bill reads 30, not 20 + 30, so a re-saved match replaces the earlier
            // amount instead of adding to it.
            Assert.Equal(100m, fresh.GetObjectByKey<Bills>(first.Id).TotalPaid);
            Assert.Equal(30m, fresh.GetObjectByKey<Bills>(second.Id).TotalPaid);
        }

        /// <summary>
        /// A payment of 60 and a journal of 40 against the creditor are both left unmatched. The
        /// batch knock-off then matches each one in full to the single bill of 100.
        /// </summary>
        [Fact]
        public void BatchKnockOffMatchesAPaymentAndAJournalToABillAndUpdatesItsTotalPaid()
        {
            IObjectSpace os = Start();
            Bills bill = Bill(os, 100m);
            APPayment payment = os.CreateObject<APPayment>();
            payment.Creditor = creditor; payment.GLAccount = bank; payment.Amount = 60m;
            Journal jv = os.CreateObject<Journal>();
            // The journal debits the creditor's GL account 40 and credits the bank 40, so both of
            // its lines balance.
            foreach (var (account, debit, credit) in new[] { (creditor.GLAccount, 40m, 0m), (bank, 0m, 40m) })
            {
                JournalDetail line = os.CreateObject<JournalDetail>();
                jv.Details.Add(line);
                line.GLAccount = account; line.DebitForeign = debit; line.CreditForeign = credit;
            }
            os.CommitChanges();

            // The batch knock-off is made with new rather than through os. It gets a detail view
            // before its creditor is set, and setting the creditor is what fills
            // BatchKnockoffItems.
            APBatchKnockoff knockoff = new APBatchKnockoff();
            OpenDetailView(application, os, knockoff);
            knockoff.Creditor = creditor;
            Assert.Equal(2, knockoff.BatchKnockoffItems.Count);
            // The 100 shown is the sum of the payment's 60 and the journal's 40, both still
            // unmatched.
            Assert.Equal(100m, knockoff.UnmatchedAmountToDisplay);
            foreach (BatchKnockoffItem item in knockoff.BatchKnockoffItems)
            {
                // GetKnockoff is called before Knockoff is read. Each item then pays the bill its
                // own unmatched amount, 60 and 40.
                item.GetKnockoff();
                item.Knockoff.KnockoffItems.Single(i => i.PayFor == bill).Payment = item.UnmatchedAmount;
            }
            // A single commit saves both knock-offs, and 60 + 40 gives the 100 read back below.
            os.CommitChanges();

            Assert.Equal(100m, application.CreateObjectSpace().GetObjectByKey<Bills>(bill.Id).TotalPaid);
        }

        /// <summary>
        /// A payment is saved with 60 matched to a bill. The user is then given a valid posting
        /// range that ends before the payment's date, and raising the saved payment to 70 must be
        /// refused without changing the bill.
        /// </summary>
        [Fact]
        public void ASavedPaymentOutsideTheUsersPostingPeriodIsRefusedAndLeavesItsBillsTotalPaid()
        {
            IObjectSpace os = Start();
            Bills bill = Bill(os, 100m);
            APPayment payment = os.CreateObject<APPayment>();
            OpenDetailView(application, os, payment);
            payment.Creditor = creditor; payment.GLAccount = bank; payment.Amount = 60m;
            payment.APMatch.KnockoffItems.Single(i => i.PayFor == bill).Payment = 60m;
            os.CommitChanges();
            // The UnitOfWork shares os's data layer, so the posting period is stored directly
            // rather than through the object space under test.
            using (UnitOfWork uow = new UnitOfWork(((XPObjectSpace)os).Session.DataLayer))
            {
                ValidPostingPeriods period = new ValidPostingPeriods(uow);
                period.UserId = SecuritySystem.CurrentUserId.ToString();
                // The range runs from two years to one year before the payment's date, so the
                // payment's date lies outside it.
                period.ValidDateFrom = payment.DocDate.AddYears(-2); period.ValidDateTo = payment.DocDate.AddYears(-1);
                uow.CommitChanges();
            }

            // A new object space reads both the payment and the new period from the store.
            IObjectSpace edit = application.CreateObjectSpace();
            APPayment saved = edit.GetObjectByKey<APPayment>(payment.Id);
            OpenDetailView(application, edit, saved);
            saved.Amount = 70m;
            // Here the bill is matched by KnockoffRefId against its Id, because the bill object
            // belongs to os and not to edit.
            saved.APMatch.KnockoffItems.Single(i => i.PayFor.KnockoffRefId == bill.Id).Payment = 70m;
            var refused = Assert.Throws<UserFriendlyException>(() => edit.CommitChanges());
            Assert.Equal("Couldn't Save Invalid Posting Period.", refused.Message);
            // A fresh read shows 60, the first save's match, not the refused 70.
            Assert.Equal(60m, application.CreateObjectSpace().GetObjectByKey<Bills>(bill.Id).TotalPaid);
        }

        [Fact]
        public void CopyingASupplierPaymentOpensANewPaymentForTheSameSupplier()
        {
            IObjectSpace os = Start();
            // ShowViewStrategyBase keeps the windows it shows in its Windows list, which is where
            // the test finds the copy's view.
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            APPayment payment = os.CreateObject<APPayment>();
            payment.Creditor = creditor; payment.GLAccount = bank; payment.Amount = 60m;
            os.CommitChanges();
            Window window = OpenDetailView(application, os, payment);
            var clone = window.GetController<DevExpress.ExpressApp.CloneObject.CloneObjectViewController>().CloneObjectAction;

            // The action runs with its only item. Single fails if the action offers more than one
            // target to clone into.
            clone.DoExecute(clone.Items.Single());

            APPayment copy = Assert.IsType<APPayment>(application.ShowViewStrategy.Windows.Last().View.CurrentObject);
            Assert.NotEqual(payment.Id, copy.Id);
            // Ids are compared rather than objects, so the check holds whichever object space the
            // copy belongs to.
            Assert.Equal(creditor.Id, copy.Creditor.Id);
            Assert.Equal(60m, copy.Amount);
        }

        /// <summary>
        /// One account line is followed by two lines that carry only a description. Saving must
        /// join the three texts into the account line's DetailDescriptionHolder.
        /// </summary>
        [Fact]
        public void ABillsDescriptionLinesAreCombinedIntoTheAccountLineOnSave()
        {
            IObjectSpace os = Start();
            Bills bill = os.CreateObject<Bills>();
            OpenDetailView(application, os, bill);
            bill.Creditor = creditor;
            int pos = 0;
            foreach (var (account, text) in new[] { (purchases, "Office chairs"), (null, "blue"), (null, "ten pieces") })
            {
                BillDetails line = os.CreateObject<BillDetails>();
                bill.Details.Add(line);
                // Pos is set to 1, 2 and 3 in turn, which is the order the texts appear in when
                // joined.
                line.Pos = ++pos; line.GLAccount = account; line.Description = text;
                // Only the line with an account carries an amount. The two description lines have
                // neither an account nor an amount.
                if (account != null) line.Amount = 100m;
            }
            // The expected text shows the three descriptions joined in Pos order with ", " between
            // them.
            os.CommitChanges();

            Assert.Equal("Office chairs, blue, ten pieces", bill.Details.Single(d => d.GLAccount == purchases).DetailDescriptionHolder);
        }

        /// <summary>
        /// Three more suppliers share the first supplier's control account, currency and term. The
        /// first supplier has no CompanyCode, so it falls outside the range.
        /// </summary>
        [Fact]
        public void ASupplierListingFiltersCodeRangeSelectsItsRows()
        {
            IObjectSpace os = Start();
            foreach (string code in new[] { "S-001", "S-002", "S-003" })
            {
                Creditors other = os.CreateObject<Creditors>();
                other.CompanyName = "Supplier " + code; other.CompanyCode = code;
                other.ControlAccount = creditor.ControlAccount; other.Currency = local; other.Term = creditor.Term;
            }
            os.CommitChanges();
            // The listing filter is built directly on the application's object space provider,
            // without a dialog.
            var filter = new PelriNo.AP.Filters.CreditorListingFilter(application.ObjectSpaceProvider);
            filter.Filters["CompanyCode"].Value1 = "S-002";
            filter.Filters["CompanyCode"].Value2 = "S-003";

            // GetCriteria turns the range into a criteria, which is read through a new object
            // space. Both S-002 and S-003 come back, so both ends of the range are included.
            var rows = application.CreateObjectSpace().GetObjects<Creditors>(filter.GetCriteria());

            // The codes are sorted before comparing, so the order GetObjects returns them in does
            // not matter.
            Assert.Equal(new[] { "S-002", "S-003" }, rows.Select(c => c.CompanyCode).OrderBy(c => c));
        }

        [Fact]
        public void TheMarkAsReceivedChoiceOfTheLastSavedBillIsTheNextBillsDefault()
        {
            IObjectSpace os = Start();
            Bills bill = os.CreateObject<Bills>();
            OpenDetailView(application, os, bill);
            // A new bill starts out unticked, since no earlier bill has been saved in this test's
            // database.
            Assert.False(bill.IsReceived);
            bill.Creditor = creditor; bill.IsReceived = true;
            os.CommitChanges();
            IObjectSpace next = application.CreateObjectSpace();
            Bills nextBill = next.CreateObject<Bills>();
            // The second bill is made in a new object space and given a detail view before its
            // default is read, just as the first bill was.
            OpenDetailView(application, next, nextBill);

            Assert.True(nextBill.IsReceived);
        }

        [Fact]
        public void ASuppliersPostingGroupIsShownWhileTheGLLicenceRefusesAndPHMasksTheRegistrationNo()
        {
            IObjectSpace os = Start();
            // The shared global data instance is cast so that CountryCode can be set. The finally
            // block puts it back to null for later tests.
            var provider = (PelriNo.Common.GlobalDataProvider)PelriNo.Sys.GlobalData.Instance;
            provider.CountryCode = "PH";
            try
            {
                Window window = OpenDetailView(application, os, creditor);
                DetailView view = (DetailView)window.View;
                var appearance = window.GetController<DevExpress.ExpressApp.ConditionalAppearance.AppearanceController>();
                // The value is nullable so that it stays null if no appearance rule reaches the
                // item, in which case the assertion reports null rather than passing.
                ViewItemVisibility? postingGroup = null;
                appearance.CustomApplyAppearance += (s, e) => { if (e.ItemName == "PostingAccountGroup") postingGroup = e.AppearanceObject.Visibility; };
                // Refresh applies the rules again after the handler is attached, so the event
                // fires for the creditor now shown.
                appearance.Refresh();

                Assert.Equal(ViewItemVisibility.Show, postingGroup);
                // The registration number's edit mask is read from the detail view's property
                // editor while the PH country code is in force.
                Assert.Equal("###-###-###", ((PropertyEditor)view.FindItem("RegistrationNo")).EditMask);
            }
            finally { provider.CountryCode = null; }
        }

        [Fact]
        public void MatchingDepositsToABillStopsAtTheAPDepositLicenceCheck()
        {
            IObjectSpace os = Start();
            Window window = OpenDetailView(application, os, Bill(os, 100m));
            var deposit = window.GetController<PelriNo.AP.Controllers.BillDepositViewController>().Actions.Single(a => a.Id == "Bill_Deposit");

            // Active holds one flag per reason. The false IsModuleEnabled entry alone is enough to
            // make ResultValue false.
            Assert.False(deposit.Active["IsModuleEnabled"]);
            Assert.False(deposit.Active.ResultValue);
        }

        [Fact]
        public void APDocumentsOpenTheirSourcePurchaseDocuments()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            var invoice = os.CreateObject<PelriNo.BO.Purchase.PurchaseInvoices>();
            invoice.Creditor = creditor;
            var invoiceLine = os.CreateObject<PelriNo.BO.Purchase.PurchaseInvoiceDetails>();
            invoice.PurchaseInvoiceDetailsCollection.Add(invoiceLine);
            invoiceLine.GLAccount = purchases; invoiceLine.Qty = 2; invoiceLine.UnitPrice = 10m;
            var dn = os.CreateObject<PelriNo.BO.Purchase.PurchaseDN>();
            dn.Creditor = creditor;
            var dnLine = os.CreateObject<PelriNo.BO.Purchase.PurchaseDNDetails>();
            dn.PurchaseDNDetailsCollection.Add(dnLine);
            dnLine.GLAccount = purchases; dnLine.Qty = 2; dnLine.UnitPrice = 10m;
            var purchaseReturn = os.CreateObject<PelriNo.BO.Purchase.PurchaseReturns>();
            purchaseReturn.Creditor = creditor;
            var returnLine = os.CreateObject<PelriNo.BO.Purchase.PurchaseReturnDetails>();
            purchaseReturn.PurchaseReturnDetailsCollection.Add(returnLine);
            returnLine.GLAccount = purchases; returnLine.Qty = 1; returnLine.UnitPrice = 10m;
            // The AP documents are looked up with the purchase documents' Ids, so each saved
            // purchase document is expected to have an AP document with the same key.
            os.CommitChanges();

            // Each entry pairs a purchase document, its AP document and the function that finds
            // the open action on the AP document's window.
            foreach (var (source, apDocument, open) in new (PelriNo.BO.Purchase.PurchaseBaseObject, object, Func<Window, DevExpress.ExpressApp.Actions.SimpleAction>)[]
            {
                (invoice, os.GetObjectByKey<Bills>(invoice.Id), w => w.GetController<PelriNo.AP.Controllers.OpenPurchaseInvController>().ActionOpenPurchaseInv),
                (dn, os.GetObjectByKey<APDN>(dn.Id), w => w.GetController<PelriNo.AP.Controllers.OpenPurchaseDNController>().ActionOpenPurchaseDN),
                (purchaseReturn, os.GetObjectByKey<APCN>(purchaseReturn.Id), w => w.GetController<PelriNo.AP.Controllers.OpenPurchaseReturnController>().ActionOpenPurchaseReturn),
            })
            {
                // DoExecute returns true only when the action has actually run.
                Assert.True(open(OpenDetailView(application, os, apDocument)).DoExecute());

                object shown = application.ShowViewStrategy.Windows.Last().View.CurrentObject;
                // Type and Id are compared together, so a document of the wrong type that happens
                // to share the Id still fails.
                Assert.Equal((source.GetType(), source.Id), (shown.GetType(), ((PelriNo.BO.Purchase.PurchaseBaseObject)shown).Id));
            }
        }

        [Fact]
        public void ANewRefundInADepositsNestedListIsAddedToTheDepositWithoutADetailView()
        {
            IObjectSpace os = Start();
            CreditorDeposits deposit = os.CreateObject<CreditorDeposits>();
            DetailView view = (DetailView)OpenDetailView(application, os, deposit).View;
            // The frame of the nested Refund list inside the deposit's detail view holds the New
            // action under test.
            Frame refunds = view.GetItems<ListPropertyEditor>().Single(e => e.PropertyName == "Refund").Frame;
            var newAction = refunds.GetController<DevExpress.ExpressApp.SystemModule.NewObjectViewController>().NewObjectAction;

            // The strategy is set only after the deposit's view is open, so its Windows list
            // records only what the New action shows. The test expects it to show nothing.
            application.ShowViewStrategy = new ShowViewStrategyBase(application);

            newAction.DoExecute(newAction.Items.Single());

            // The deposit's Refund list must hold exactly one object, and that object must still
            // be unsaved.
            Assert.True(os.IsNewObject(Assert.Single(deposit.Refund)));
            Assert.Empty(application.ShowViewStrategy.Windows);
        }

        [Fact]
        public void RecalculateBalanceSetsTheSuppliersBalanceFromItsGLPostings()
        {
            IObjectSpace os = Start();
            Bill(os, 100m); Bill(os, 50m);
            // Forcing the balance to 0 and committing means the 150 seen afterwards comes from the
            // recalculation itself.
            creditor.CurrentBalance = 0m;
            os.CommitChanges();
            ListView list = application.CreateListView(os, typeof(Creditors), true);
            Window window = application.CreateWindow(TemplateContext.View, null, true);
            window.SetView(list);
            // The recalculation works on the list's selection, which here is the one creditor.
            list.SetSelection(new[] { creditor });

            // The controller must have exactly one simple action, and that action must run.
            Assert.True(window.GetController<PelriNo.AP.Controllers.RecalculateAPBalanceViewController>().Actions.OfType<DevExpress.ExpressApp.Actions.SimpleAction>().Single().DoExecute());

            Assert.Equal(150m, creditor.CurrentBalance);
            // 150 is the two bills' 100 + 50. It is checked in memory and again through a new
            // object space.
            Assert.Equal(150m, application.CreateObjectSpace().GetObjectByKey<Creditors>(creditor.Id).CurrentBalance);
        }

        [Fact]
        public void ABankReconClearDateSurvivesMatchingASavedPayment()
        {
            IObjectSpace os = Start();
            // SACode is changed before the payment is saved, and Bill's commit stores this change
            // with the bill. The bank reconciliation row read next is then looked up by the
            // payment's Id.
            bank.SACode = PelriNo.Common.SAType.BAC;
            Bills bill = Bill(os, 100m);
            APPayment payment = os.CreateObject<APPayment>();
            payment.Creditor = creditor; payment.GLAccount = bank; payment.Amount = 60m;
            os.CommitChanges();
            // Only the date part of the payment's DocDate is used, and it is compared again after
            // the later save.
            DateTime cleared = payment.DocDate.Date;
            using (UnitOfWork uow = new UnitOfWork(((XPObjectSpace)os).Session.DataLayer))
            {
                // The clear date is written through a separate unit of work, as another screen
                // would write it.
                uow.FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", payment.Id)).ClearDate = cleared;
                uow.CommitChanges();
            }

            IObjectSpace edit = application.CreateObjectSpace();
            APPayment saved = edit.GetObjectByKey<APPayment>(payment.Id);
            OpenDetailView(application, edit, saved);
            saved.APMatch.KnockoffItems.Single(i => i.PayFor.KnockoffRefId == bill.Id).Payment = 60m;
            // Matching the saved payment re-saves it, and that save must leave the reconciliation
            // row's clear date as it was.
            edit.CommitChanges();

            var recon = application.CreateObjectSpace().FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", payment.Id));
            Assert.Equal(cleared, recon.ClearDate);
            Assert.Equal(60m, application.CreateObjectSpace().GetObjectByKey<Bills>(bill.Id).TotalPaid);
        }

        /// <summary>
        /// Two bills of 1000 and 500 have lines under a standard-rated tax code tagged ERT. The
        /// relief dialog is first cancelled and then accepted, and only the accepted dialog adds a
        /// VAT line to the first bill.
        /// </summary>
        [Fact]
        public void PhilippineImportVATReliefPostsTaxableGoodsTimesTheRateOnTheTaxCodesAccountOnceItsDialogIsAccepted()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            var provider = (PelriNo.Common.GlobalDataProvider)PelriNo.Sys.GlobalData.Instance;
            provider.CountryCode = "PH";
            try
            {
                PelriNo.BO.GST.TaxCodes ert = os.CreateObject<PelriNo.BO.GST.TaxCodes>();
                // The tax code's own GL account, set just below, is the account the posted VAT
                // line must use.
                ert.TaxCode = "ERT"; ert.TaxType = os.GetObjectByKey<PelriNo.BO.GST.TaxTypes>(PelriNo.BO.GST.TaxTypes.StandardRatedKey); ert.TaxDescriptionPH = PelriNo.Enums.TaxDescriptionPH.ERT;
                GLAccount vatAccount = Account(os, "150-000");
                ert.GLAccount = vatAccount;
                Bills first = Bill(os, 1000m), second = Bill(os, 500m);
                // Both bills' only lines get the tax code, and the commit that follows stores it.
                first.Details.Single().TaxCode = second.Details.Single().TaxCode = ert;
                os.CommitChanges();
                Window window = OpenDetailView(application, os, first);
                var action = window.GetController<PelriNo.AP.Controllers.ReliefImportationViewController>().Actions.OfType<DevExpress.ExpressApp.Actions.SimpleAction>().Single(a => a.Id == "ReliefImportation");

                // A cancelled dialog stores no relief when the bill is saved.
                Assert.True(action.DoExecute());
                // Cancel is taken from the dialog window that the action has just shown.
                application.ShowViewStrategy.Windows.Last().GetController<DevExpress.ExpressApp.SystemModule.DialogController>().CancelAction.DoExecute();
                first.Description = "Imported goods";
                // A save after the cancel must store no relief. The bill's flag stays false and no
                // ReliefImportation is read back.
                os.CommitChanges();
                Assert.False(first.IsReliefImported);
                Assert.Empty(application.CreateObjectSpace().GetObjects<PelriNo.AP.BO.ReliefImportation>());

                Assert.True(action.DoExecute());
                Window dialog = application.ShowViewStrategy.Windows.Last();
                var relief = (PelriNo.AP.BO.ReliefImportation)dialog.View.CurrentObject;
                // Before the inquiry, the landed cost is only the opened bill's 1000.
                Assert.Equal(1000m, relief.TotalLandedCost);
                // The inquiry is run through the dialog window's own instance of the controller,
                // and it lists the lines of both tagged bills.
                dialog.GetController<PelriNo.AP.Controllers.ReliefImportationViewController>().Actions.OfType<DevExpress.ExpressApp.Actions.SimpleAction>().Single(a => a.Id == "ReliefImportDtlInquiry").DoExecute();
                Assert.Equal(2, relief.Details.Count);
                // Every listed line is matched, so both bills count once the dialog is accepted.
                foreach (var line in relief.Details) line.Match = true;
                // The exempt amount and the rate are typed and picked in the dialog's editors.
                foreach (var (member, value) in new (string, object)[] { ("Exempt", 500m), ("VatRate", PelriNo.AP.BO.VATRate.Twelve) })
                    ((DevExpress.XtraEditors.BaseEdit)((DevExpress.ExpressApp.Editors.PropertyEditor)((DetailView)dialog.View).FindItem(member)).Control).EditValue = value;
                // 60 is (1000 landed − 500 exempt) at the twelve rate, which is 500 × 12%.
                Assert.Equal(60m, relief.VAT);
                // The dialog's VAT box shows the VAT computed.
                Assert.Equal(60m, ((DevExpress.XtraEditors.BaseEdit)((DevExpress.ExpressApp.Editors.PropertyEditor)((DetailView)dialog.View).FindItem("VAT")).Control).EditValue);
                // The empty release date's box is ticked: the tick reaches the editor as the mouse button is released.
                var release = (DevExpress.XtraEditors.DateEdit)((DevExpress.ExpressApp.Editors.PropertyEditor)((DetailView)dialog.View).FindItem("ReleaseDate")).Control;
                release.Checked = true;
                // OnMouseUp is protected on Control, so it is called through reflection with a
                // left-button release at (5, 5).
                typeof(System.Windows.Forms.Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(release, new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 5, 5, 0) });
                // Accepting the dialog adds the relief's VAT line to the first bill.
                dialog.GetController<DevExpress.ExpressApp.SystemModule.DialogController>().AcceptAction.DoExecute();

                // After acceptance the matched lines give 1000 + 500 = 1500.
                Assert.Equal(1500m, relief.TotalLandedCost);
                BillDetails vat = first.Details.Single(d => d.FromReliefImportation);
                // 120 is (1500 − 500 exempt) at the twelve rate, posted on the tax code's account.
                Assert.Equal(120m, vat.Amount);
                Assert.Equal(vatAccount, vat.GLAccount);
            }
            finally { provider.CountryCode = null; }
        }

        /// <summary>Runs the action and gives the rows the report preview window shows (the window is closed as it opens); null when no preview opens.</summary>
        static System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> PreviewRows(Action run)
        {
            // rows stays null until a preview with a grid has been read, so null means no preview
            // was seen.
            System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> rows = null;
            // A Windows Forms timer ticks only while messages are pumped, for example inside the
            // message loop of a preview form shown by run.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Controls lists only direct children, so the form taken is the most recently
                // opened one that has a grid directly on it.
                var form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault(f => f.Controls.OfType<System.Windows.Forms.DataGridView>().Any());
                // If no preview is open yet, nothing is done and the next tick looks again.
                if (form == null) return;
                // The timer is stopped before the grid is read, so a later tick cannot read the
                // preview a second time.
                timer.Stop();
                rows = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
                var grid = form.Controls.OfType<System.Windows.Forms.DataGridView>().Single();
                foreach (System.Windows.Forms.DataGridViewRow row in grid.Rows)
                    rows.Add(row.Cells.Cast<System.Windows.Forms.DataGridViewCell>().ToDictionary(c => c.OwningColumn.Name, c => c.Value));
                // Closing the preview lets run return.
                form.Close();
            };
            timer.Start();
            // The timer is disposed even when run throws.
            try { run(); }
            finally { timer.Dispose(); }
            return rows;
        }

        [Fact]
        public void LedgerAndPaymentListingShortcutsOpenTheirFiltersPrefilledAndOKShowsTheSelectedPayments()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            creditor.CompanyCode = "S-001";
            Creditors other = os.CreateObject<Creditors>();
            other.CompanyName = "Other Supplier"; other.CompanyCode = "S-002";
            other.ControlAccount = creditor.ControlAccount; other.Currency = local; other.Term = creditor.Term;
            var payments = new[] { creditor, other }.Select(supplier =>
            {
                APPayment payment = os.CreateObject<APPayment>();
                payment.Creditor = supplier; payment.GLAccount = bank; payment.Amount = 60m;
                return payment;
            }).ToList();
            os.CommitChanges();
            // The range is the current calendar year. It is passed as yyyy-MM-dd text, the same
            // way the shortcut carries its parameters.
            DateTime from = new DateTime(DateTime.Today.Year, 1, 1), to = new DateTime(DateTime.Today.Year, 12, 31);
            string[] link = { "S-001", from.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd") };

            // The shortcut's parameters are set through its indexer, as a link from another screen
            // would carry them.
            application.ProcessShortcut(new ViewShortcut("CreditorLedgerFilter", null) { ["Account"] = link[0], ["DateFrom"] = link[1], ["DateTo"] = link[2] });
            var ledger = Assert.IsType<SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter>(application.ShowViewStrategy.Windows.Last().View.CurrentObject);
            Assert.Equal(creditor.Id, ledger.SupplierFrom.Id);
            Assert.Equal(creditor.Id, ledger.SupplierTo.Id);
            Assert.Equal((from, to), (ledger.DateFrom, ledger.DateTo));

            application.ProcessShortcut(new ViewShortcut("PayBillListingReportFilter", null) { ["Account"] = link[0], ["DateFrom"] = link[1], ["DateTo"] = link[2] });
            Window dialog = application.ShowViewStrategy.Windows.Last();
            var listing = Assert.IsType<PelriNo.AP.Filters.PayBillListingReportFilter>(dialog.View.CurrentObject);
            // Both ends of the code range are the one code S-001, and the date range is copied
            // unchanged from the link.
            Assert.Equal(new object[] { "S-001", "S-001", from, to }, new[] { listing.Filters["Creditor.CompanyCode"].Value1, listing.Filters["Creditor.CompanyCode"].Value2, listing.Filters["DocDate"].Value1, listing.Filters["DocDate"].Value2 });
            var rows = PreviewRows(() => dialog.GetController<DevExpress.ExpressApp.SystemModule.DialogController>().AcceptAction.DoExecute());

            // Only the S-001 payment's row is shown, and the other supplier's payment is left out.
            Assert.Equal(payments[0].DocCode, Assert.Single(rows)["DocCode"]);
        }

        [Fact]
        public void TheSupplierLedgerFiltersOKPreviewsTheSupplierLedgerReport()
        {
            // The object space Start returns is not used. The filter form and the report read the
            // database on their own.
            Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            Type filter = typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorLedgerFilter);
            // Exactly one predefined report must take this filter as its parameters object.
            var registered = DevExpress.ExpressApp.ReportsV2.PredefinedReportsUpdater.Reports.Single(r => r.ParametersObjectType == filter);
            Assert.Equal((typeof(SYSAVEL.ERP.Reports.Creditors.Files.Main.CreditorLedger), typeof(SYSAVEL.ERP.Reports.Creditors.BO.CreditorLedgerResult)), (registered.ReportType, registered.DataType));

            // The controller is made by the application and asked to show the filter form, without
            // a menu click.
            application.CreateController<PelriNo.Report.Controllers.ShowReportFilterFormWindowController>().ShowReportFilterForm(filter);
            Window dialog = application.ShowViewStrategy.Windows.Last();
            // The ledger's rows come from the server function FN_GetAPLedger, which is not in the repository (see README): its preview is empty.
            Assert.Empty(PreviewRows(() => dialog.GetController<DevExpress.ExpressApp.SystemModule.DialogController>().AcceptAction.DoExecute()));
        }

        [Fact]
        public void EachSupplierReportFamilyIsRegisteredWithItsFilterAndTheFilterPicksTheRowsTheReportShows()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            creditor.CompanyCode = "S-001";
            Creditors other = os.CreateObject<Creditors>();
            other.CompanyName = "Other Supplier"; other.CompanyCode = "S-002";
            other.ControlAccount = creditor.ControlAccount; other.Currency = local; other.Term = creditor.Term;
            Bills own = Bill(os, 100m), others = Bill(os, 50m);
            // Bill has already committed the second bill, so moving it to the other supplier is
            // saved by the commit that follows.
            others.Creditor = other;
            os.CommitChanges();
            var families = new[]
            {
                typeof(PelriNo.AP.Filters.CreditorListingFilter), typeof(PelriNo.AP.Filters.BillListingReportFilter), typeof(PelriNo.AP.Filters.BillBatchReportFilter),
                typeof(PelriNo.AP.Filters.CreditorAgingFilter), typeof(PelriNo.AP.Filters.CreditorLedgerDetailFilter),
                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.DueBillsFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Filters.OutstandingBillsFilter),
                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.PurchasesAuditTrailFilter), typeof(PelriNo.AP.Filters.CreditorControlSummaryFilter),
                typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchaseAndPaymentFilter), typeof(SYSAVEL.ERP.Reports.Creditors.Filters.CreditorPurchasesAndBudgetFilter),
            };
            // The failure message lists every filter that has no predefined report.
            Assert.Empty(families.Where(f => !DevExpress.ExpressApp.ReportsV2.PredefinedReportsUpdater.Reports.Any(r => r.ParametersObjectType == f)));

            // The families over stored documents: the filter form's OK shows the rows of the first supplier only.
            var menu = application.CreateController<PelriNo.Report.Controllers.ShowReportFilterFormWindowController>();
            // Only the first three filters are previewed. Each entry gives the column to read and
            // the value its single row must hold.
            foreach (var (family, member, expected) in new[] { (families[0], "CompanyCode", "S-001"), (families[1], "DocCode", own.DocCode), (families[2], "DocCode", own.DocCode) })
            {
                menu.ShowReportFilterForm(family);
                Window dialog = application.ShowViewStrategy.Windows.Last();
                // The filter's class decides how it is narrowed to the first supplier, and any
                // other class keeps its defaults.
                switch (dialog.View.CurrentObject)
                {
                    case PelriNo.AP.Filters.ListingReportFilter listing:
                        // The code filter is the one whose field name ends with CompanyCode, and
                        // both ends of its range are set to S-001.
                        var code = listing.Filters.Single(f => f.FieldName.EndsWith("CompanyCode"));
                        code.Value1 = code.Value2 = "S-001";
                        break;
                    case PelriNo.AP.Filters.CreditorReportFilter supplier:
                        // GetObject brings the creditor into the dialog's object space, so the
                        // filter refers to an object from its own space.
                        supplier.SupplierFrom = supplier.SupplierTo = dialog.View.ObjectSpace.GetObject(creditor);
                        break;
                }
                var rows = PreviewRows(() => dialog.GetController<DevExpress.ExpressApp.SystemModule.DialogController>().AcceptAction.DoExecute());

                // The other supplier's bill is excluded, so exactly one row remains.
                Assert.Equal(expected, Assert.Single(rows)[member]);
            }
        }

        /// <summary>Shows a report result list on screen with the rows, and puts the mouse on the cell of the row's column, as a user zooming in does.</summary>
        Window ResultListUnderMouse<T>(IObjectSpace os, T row, string column, System.Windows.Forms.Form form)
        {
            // The row is not stored; the collection source holds it in memory for the list view.
            var source = new NonPersistentCollectionSource(os, typeof(T));
            source.SetSource(new object[] { row });
            ListView list = application.CreateListView(application.GetListViewId(typeof(T)), source, true);
            Window window = application.CreateWindow(TemplateContext.View, null, true);
            window.SetView(list);
            // Controls are created here because the grid is needed before the window is ever
            // shown.
            list.CreateControls();
            var grid = (DevExpress.XtraGrid.GridControl)((DevExpress.ExpressApp.Win.Editors.GridListEditor)list.Editor).Grid;
            // The form is reused between calls, so it is cleared first and then holds only the
            // newest grid.
            form.Controls.Clear();
            form.Controls.Add(grid);
            form.Show();
            // DoEvents lets the form lay out the grid before its cell rectangles are read.
            System.Windows.Forms.Application.DoEvents();
            // Each column's Tag carries the grid column whose Name is matched against the one
            // asked for.
            int index = grid.Columns.Cast<System.Windows.Forms.DataGridViewColumn>().Single(c => ((DevExpress.XtraGrid.Columns.GridColumn)c.Tag).Name == column).Index;
            var cell = grid.GetCellDisplayRectangle(index, 0, false);
            // The cursor is placed at the centre of row 0's cell. For example, a cell at X 100
            // with Width 80 gives X 140.
            System.Windows.Forms.Cursor.Position = grid.PointToScreen(new System.Drawing.Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));
            return window;
        }

        [Fact]
        public void ZoomingIntoReportResultsOpensTheSupplierOrTheSuppliersAgingFilter()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application);
            creditor.CompanyCode = "S-001";
            os.CommitChanges();
            using (var form = new System.Windows.Forms.Form { Width = 900, Height = 300 })
            {
                // The result rows are made on os's session and are never committed.
                var purchases = new PelriNo.AP.BO.CreditorPurchaseAndPaymentsResults(((XPObjectSpace)os).Session) { CompanyCode = "S-001", CompanyName = creditor.CompanyName };
                Window window = ResultListUnderMouse(os, purchases, "CompanyCode", form);

                // The zoom runs with the cursor over the CompanyCode cell and must open that
                // supplier.
                Assert.True(window.GetController<PelriNo.AP.Controllers.ZoomInCreditorPurchasesAndPayments>().Actions.OfType<DevExpress.ExpressApp.Actions.SimpleAction>().Single().DoExecute());
                Assert.Equal(creditor.Id, Assert.IsType<Creditors>(application.ShowViewStrategy.Windows.Last().View.CurrentObject).Id);

                var aging = new PelriNo.AP.BO.CreditorAgingSummaryResult(((XPObjectSpace)os).Session) { CompanyCode = "S-001", AsOfDate = new DateTime(2026, 6, 30), MonthNo = 6, Balance = 100m };
                window = ResultListUnderMouse(os, aging, "Balance", form);

                // This time the cursor is over the Balance cell, and the zoom must open the aging
                // filter.
                Assert.True(window.GetController<PelriNo.AP.Controllers.ZoomInCreditorAgingController>().ZoomInCreditorAging.DoExecute());
                var filter = Assert.IsType<PelriNo.AP.Filters.CreditorAgingFilter>(application.ShowViewStrategy.Windows.Last().View.CurrentObject);
                // Both supplier bounds must be the row's supplier, and the as-of date must be
                // taken from the row.
                Assert.Equal((creditor.Id, creditor.Id, aging.AsOfDate), (filter.SupplierFrom.Id, filter.SupplierTo.Id, filter.AsOfDate));
            }
        }

        [Fact]
        public void ARefusedDeleteOfABillKeepsItsPhilippineImportVATRelief()
        {
            IObjectSpace os = Start();
            var provider = (PelriNo.Common.GlobalDataProvider)PelriNo.Sys.GlobalData.Instance;
            provider.CountryCode = "PH";
            try
            {
                // Bill commits here, so the bill's line already exists when the declared service
                // below refers to it.
                Bills bill = Bill(os, 100m);
                // The bill's line is declared in a payment's imported service, so its delete is refused.
                APPayment payment = os.CreateObject<APPayment>();
                payment.Creditor = creditor; payment.GLAccount = bank; payment.Amount = 60m;
                var declared = os.CreateObject<ImportedServiceMatched>();
                declared.Payment = payment;
                declared.ImportedServiceMatchedDetails.Add(os.CreateObject<ImportedServiceMatchedDetails>());
                declared.ImportedServiceMatchedDetails.Single().AccountItem = bill.Details.Single();
                var relief = os.CreateObject<PelriNo.AP.BO.ReliefImportation>();
                // The relief points at the bill through TransactionType and the bill's Id.
                relief.TransactionType = "BIL"; relief.TransactionId = bill.Id; relief.TaxMonth = relief.ReleaseDate = new DateTime(2026, 3, 10);
                relief.SellerName = creditor.CompanyName; relief.TotalLandedCost = 100m; relief.Exempt = 0m; relief.VAT = 12m;
                os.CommitChanges();
                Window window = OpenDetailView(application, os, bill);

                // Deleting the bill from its detail view must throw a validation error.
                Assert.Throws<DevExpress.Persistent.Validation.ValidationException>(() => window.GetController<DevExpress.ExpressApp.SystemModule.DeleteObjectsViewController>().DeleteAction.DoExecute());

                // A fresh read still finds the single relief row, so the refused delete removed
                // nothing.
                Assert.Single(application.CreateObjectSpace().GetObjects<PelriNo.AP.BO.ReliefImportation>());
            }
            finally { provider.CountryCode = null; }
        }
    }
}
