/*
 * Tests of the accounting controllers and rules: knock-off matching of receipts to invoices, GL
 * journal and payment detail views, posting deletes and rounding, cloning, batch supplier
 * knock-off, forex posting dates, credit limits, audit fields, line windows and printed-document
 * protection. Each test calls Start, builds accounts, customers and invoices through the shared
 * helpers, commits them, then opens a detail view so the controllers under test activate. Windows
 * are captured by the ShowViewStrategy the test installs: AnsweringDialogs answers modal dialogs
 * at once, a plain ShowViewStrategyBase keeps them open for inspection. Options go through
 * SystemData, prompts through AnsweringMessaging.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.Maint;
using PelriNo.BO.Posting;
using PelriNo.Common;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    public class AccountingJobsTests : ProgramTests
    {
        /// <summary>
        /// Commits whatever the base start left pending, so IsModified in each test reflects only
        /// that test's own changes.
        /// </summary>
        protected override IObjectSpace Start()
        {
            IObjectSpace os = base.Start();
            os.CommitChanges();
            return os;
        }

        /// <summary>Shows windows without forms; a dialog is answered at once: OK when it may be accepted, else Cancel.</summary>
        class AnsweringDialogs : ShowViewStrategyBase
        {
            public AnsweringDialogs(XafApplication application) : base(application) { }
            /// <summary>
            /// Holds the current object of every window shown, modal or not, in show order; tests
            /// read it to learn which dialog appeared and how many appeared.
            /// </summary>
            public readonly System.Collections.Generic.List<object> Shown = new System.Collections.Generic.List<object>();

            protected override void ShowWindow(Window window, bool modal)
            {
                base.ShowWindow(window, modal);
                Shown.Add(window.View.CurrentObject);
                var dialog = window.GetController<DevExpress.ExpressApp.SystemModule.DialogController>();
                // Only modal windows that carry a DialogController are answered; any other window
                // is just recorded.
                if (!modal || dialog == null) return;
                // Accept runs when its action is active; otherwise Cancel runs, which is how a
                // dialog that leaves only Cancel refuses the save that raised it.
                if (dialog.AcceptAction.Active.ResultValue) dialog.AcceptAction.DoExecute();
                else dialog.CancelAction.DoExecute();
            }
        }

        [Fact]
        public void AutoMatchAndClearMatchOnAReceiptsKnockoff()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100");
            Debtors debtor = Customer(os, Account(os, "300-100"));
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m);
            os.CommitChanges();
            ARReceipt receipt = os.CreateObject<ARReceipt>();
            receipt.Debtor = debtor; receipt.GLAccount = bank; receipt.Amount = 60m;
            // The view is opened on the receipt's match object, which is where the auto-match
            // controller activates.
            Window window = OpenDetailView(application, os, receipt.ARMatch);
            var controller = window.GetController<PelriNo.Accounting.Controllers.AutoMatchKnockoffItemsViewController>();
            KnockoffDetailItem item = receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == invoice);

            // With a receipt of 60 against an invoice of 100, auto-match puts the whole 60 on the
            // one line.
            controller.ActionAutoMatch.DoExecute();
            // Clear Match is fetched by id from the controller's actions and must reset the line's
            // payment to zero.
            Assert.Equal(60m, item.Payment);
            ((DevExpress.ExpressApp.Actions.SimpleAction)controller.Actions["Clear Match"]).DoExecute();
            Assert.Equal(0m, item.Payment);
        }

        [Fact]
        public void SavingAnOvermatchedReceiptOffersTheAdvanceAndZeroPaymentMatchesAreRemoved()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100");
            Debtors debtor = Customer(os, Account(os, "300-100"));
            os.CommitChanges();
            Invoices first = Invoice(os, debtor, sales, 100m), second = Invoice(os, debtor, sales, 50m);
            os.CommitChanges();
            ARReceipt receipt = os.CreateObject<ARReceipt>();
            // A receipt entered with no amount yet lets the lines be matched beyond it.
            receipt.Debtor = debtor; receipt.GLAccount = bank;
            // The match view is open while payments are entered, so the controllers that act on
            // the save below are active.
            OpenDetailView(application, os, receipt.ARMatch);
            receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == first).Payment = 60m;
            KnockoffDetailItem item = receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == second);
            item.Payment = 30m;

            // Declining the offer to raise the total to the matched amount cancels the save.
            AnsweringMessaging.Instance.Answer = System.Windows.Forms.DialogResult.No;
            // The lines total 60 + 30 = 90 against an amount of 0, so the save asks to take the
            // matched total; answering No leaves the save undone and the amount at 0.
            os.CommitChanges();
            AnsweringMessaging.Instance.Answer = System.Windows.Forms.DialogResult.Yes;
            Assert.True(os.IsModified);
            Assert.Equal(0m, receipt.Amount);

            // With the second line cleared the matched total is 60; this save gets Yes, so the
            // amount becomes 60.
            item.Payment = 0m;
            os.CommitChanges();
            Assert.Equal(60m, receipt.Amount);
            // A line whose payment went back to zero loses its matched record, both on the item
            // and in the store, while the paid line's record stays.
            Assert.Null(item.MatchedData);
            Assert.DoesNotContain(os.GetObjects<ARMatchedData>(), m => m.PayForId == second.Id);
            Assert.Contains(os.GetObjects<ARMatchedData>(), m => m.PayForId == first.Id);
        }

        [Fact]
        public void PaymentDetailsListsAnInvoicesMatches()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // dialogs stay open, not modal
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100"), control = Account(os, "300-100");
            // The control account is marked as receivables before the customer is built on it.
            control.SACode = SAType.AR;
            Debtors debtor = Customer(os, control);
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m), other = Invoice(os, debtor, sales, 50m);
            os.CommitChanges();
            ARReceipt receipt = os.CreateObject<ARReceipt>();
            receipt.Debtor = debtor; receipt.GLAccount = bank; receipt.Amount = 150m;
            // Auto-matching 150 over invoices of 100 and 50 pays both in full, so the invoice
            // opened below has exactly one match, of 100.
            receipt.ARMatch.AutoMatch();
            os.CommitChanges();
            Window window = OpenDetailView(application, os, invoice);

            var action = window.GetController<PelriNo.Accounting.Controllers.ShowKnockoffDetailsViewController>().ActionShowPaymentDetails;
            Assert.True(action.DoExecute());

            // With the plain strategy the details list stays open as the last window, where its
            // collection can be read.
            ListView list = (ListView)application.ShowViewStrategy.Windows.Last().View;
            ARMatchedData match = Assert.Single(list.CollectionSource.List.Cast<ARMatchedData>());
            Assert.Equal(receipt.Id, match.PaymentId);
            Assert.Equal(100m, match.Payment);
        }

        [Fact]
        public void DeletingAnInvoiceRemovesItsGLPostings()
        {
            IObjectSpace os = Start();
            Debtors debtor = Customer(os, Account(os, "300-100"));
            GLAccount sales = Account(os, "500-100");
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m);
            os.CommitChanges();
            // Saving the invoice has already posted GL lines for it, so the deletion below has
            // postings to remove.
            Assert.NotEmpty(os.GetObjects<GLTransaction>().Where(t => t.DocumentId == invoice.Id));
            Window window = OpenDetailView(application, os, invoice);
            // The controller runs in the nested frames of the document's view (its detail lines).
            var nested = ((DetailView)window.View).GetItems<DevExpress.ExpressApp.Editors.ListPropertyEditor>().Select(e => e.Frame).First(f => f != null);
            // The delete controller's state is checked in that nested frame, where it runs, not on
            // the invoice's own view.
            Assert.True(nested.GetController<PelriNo.Accounting.Controllers.GLPostingDeleteController>().Active.ResultValue);

            // Deleting the invoice and saving must take its postings out of the store.
            os.Delete(invoice);
            os.CommitChanges();

            Assert.DoesNotContain(os.GetObjects<GLTransaction>(), t => t.DocumentId == invoice.Id);
        }

        [Fact]
        public void GLJournalsShowsAnInvoicesLedgerLines()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // dialogs stay open, not modal
            Debtors debtor = Customer(os, Account(os, "300-100"));
            GLAccount sales = Account(os, "500-100");
            os.CommitChanges();
            // The second invoice of the same customer posts lines of its own, which the journal
            // for the first must leave out.
            Invoices invoice = Invoice(os, debtor, sales, 100m), other = Invoice(os, debtor, sales, 40m);
            os.CommitChanges();
            Window window = OpenDetailView(application, os, invoice);

            Assert.True(window.GetController<PelriNo.Accounting.Controllers.GLJournalViewController>().ActionShowJournal.DoExecute());

            ListView list = (ListView)application.ShowViewStrategy.Windows.Last().View;
            var lines = list.CollectionSource.List.Cast<GLTransaction>().ToList();
            // Two lines: the customer's debit and the sales credit of 100.
            Assert.Equal(2, lines.Count);
            Assert.All(lines, t => Assert.Equal(invoice.Id, t.DocumentId));
            Assert.Equal(100m, lines.Single(t => t.GLAccount.GLAccountCode == sales.GLAccountCode).CreditLocal);
        }

        [Fact]
        public void GLJournalsUnderTheWriteOffStrategyNetsForexLinesAndKeepsThoseWithNothingToNetInto()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // dialogs stay open, not modal
            // The strategy is stored in the system data as the enum member's name.
            SystemData.SetSystemData(((XPObjectSpace)os).Session, "ForexPostingStrategy", ForexPostingStrategy.WriteOffForex.ToString());
            Currencies usd = os.CreateObject<Currencies>();
            // Both rates are 4.2 while the invoices are saved, so each 100 USD invoice is carried
            // at 420 local.
            usd.CurrencyCode = "USD"; usd.Description = "US Dollar"; usd.IsForeign = true; usd.DefaultSalesRate = usd.DefaultPurchaseRate = 4.2m;
            usd.ForexGainAccount = Account(os, "530-000"); usd.ForexLossAccount = Account(os, "930-000");
            Debtors debtor = Customer(os, Account(os, "300-100"));
            debtor.Currency = usd;
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100");
            bank.Currency = usd;
            os.CommitChanges();
            Invoices first = Invoice(os, debtor, sales, 100m), second = Invoice(os, debtor, sales, 100m);
            os.CommitChanges();
            // Received at 4.5: each of the two matches posts a forex line to the customer's account and one to the forex account.
            usd.DefaultSalesRate = 4.5m;
            ARReceipt receipt = os.CreateObject<ARReceipt>();
            receipt.Debtor = debtor; receipt.GLAccount = bank; receipt.Amount = 200m;
            receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == first).Payment = 100m;
            receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == second).Payment = 100m;
            os.CommitChanges();
            Window window = OpenDetailView(application, os, receipt);

            Assert.True(window.GetController<PelriNo.Accounting.Controllers.GLJournalViewController>().ActionShowJournal.DoExecute());

            // Receipt 200 USD at 4.5 debits the bank 900; the customer is credited 900 and debited
            // 30 per match, 100 × (4.5 − 4.2), which nets to 840, while the gain account keeps two
            // credits of 30. Lines are compared as account, debit and credit text in ordinal
            // order.
            var lines = ((ListView)application.ShowViewStrategy.Windows.Last().View).CollectionSource.List.Cast<GLTransaction>();
            // The customer's forex lines net into its receipt line; the gain account's have nothing to net into.
            Assert.Equal(new[] { debtor.GLAccount.GLAccountCode + " 0 840", "310-000 900 0", "530-000 0 30", "530-000 0 30" }, lines.Select(t => t.GLAccount.GLAccountCode + " " + t.DebitLocal.ToString("0.##") + " " + t.CreditLocal.ToString("0.##")).OrderBy(l => l, StringComparer.Ordinal));
        }

        [Fact]
        public void GLJournalsWithConsolidatedTaxPostingMergesTheTaxLinesAndKeepsTheOtherLinesOfTheTaxAccount()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // dialogs stay open, not modal
            // The option is stored as text.
            SystemData.SetSystemData(((XPObjectSpace)os).Session, "ConsolidateTaxPosting", "True");
            Debtors debtor = Customer(os, Account(os, "300-100"));
            GLAccount sales = Account(os, "500-100"), taxAccount = Account(os, "400-100");
            PelriNo.BO.GST.TaxCodes tax = os.CreateObject<PelriNo.BO.GST.TaxCodes>();
            tax.TaxCode = "SR"; tax.Description = "Standard-rated";
            // Output tax of 6% posted to 400-100.
            tax.TaxType = os.GetObjectByKey<PelriNo.BO.GST.TaxTypes>(PelriNo.BO.GST.TaxTypes.StandardRatedKey); tax.TaxRate = 0.06m; tax.IsOutputTax = true; tax.GLAccount = taxAccount;
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m);
            InvoiceDetails taxed = invoice.Details.Single();
            // The line's rate is copied from the code, giving tax of 6 on the line's 100.
            taxed.TaxCode = tax; taxed.TaxRate = tax.TaxRate;
            // A line charged straight to the tax account, with no tax of its own.
            InvoiceDetails charge = os.CreateObject<InvoiceDetails>();
            invoice.Details.Add(charge);
            charge.GLAccount = taxAccount; charge.Amount = 10m;
            os.CommitChanges();
            Window window = OpenDetailView(application, os, invoice);

            Assert.True(window.GetController<PelriNo.Accounting.Controllers.GLJournalViewController>().ActionShowJournal.DoExecute());

            // Customer debit 100 + 6 + 10 = 116; the tax merges into one credit of 6; the charge
            // of 10 stays a line of its own on the same account; sales credit 100. Both sides are
            // sorted ordinally, so line order does not matter.
            var lines = ((ListView)application.ShowViewStrategy.Windows.Last().View).CollectionSource.List.Cast<GLTransaction>();
            Assert.Equal(new[] { debtor.GLAccount.GLAccountCode + " 116 0", "400-100 0 10", "400-100 0 6", "500-100 0 100" }.OrderBy(l => l, StringComparer.Ordinal), lines.Select(t => t.GLAccount.GLAccountCode + " " + t.DebitLocal.ToString("0.##") + " " + t.CreditLocal.ToString("0.##")).OrderBy(l => l, StringComparer.Ordinal));
        }

        [Fact]
        public void PriceHistoryInquiryListsTheCustomersPastPostings()
        {
            IObjectSpace os = Start();
            Debtors debtor = Customer(os, Account(os, "300-100"));
            GLAccount sales = Account(os, "500-100");
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m);
            os.CommitChanges();
            // The inquiry is built for the customer with its constructor, not through the object
            // space.
            PriceHistoryInquiry inquiry = new PriceHistoryInquiry(debtor);
            Window window = OpenDetailView(application, os, inquiry);

            Assert.True(window.GetController<PelriNo.Accounting.Controllers.PriceHistoryInquiryViewController>().ActionAPPriceHistoryInquiry.DoExecute());

            // Running the action fills History; its single entry is the invoice's posting with a
            // debit of 100.
            GLTransaction line = Assert.Single(inquiry.History);
            Assert.Equal(invoice.Id, line.DocumentId);
            Assert.Equal(100m, line.DebitLocal);
        }

        [Fact]
        public void OneCentLocalDifferenceGoesToTheLastLine()
        {
            IObjectSpace os = Start();
            Debtors debtor = Customer(os, Account(os, "300-100"));
            GLAccount sales = Account(os, "500-100");
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 50m);
            // The second line is added before the rate is set, so both lines are converted at
            // 4.12345.
            InvoiceDetails last = os.CreateObject<InvoiceDetails>();
            invoice.Details.Add(last);
            last.GLAccount = sales; last.Amount = 50m;
            invoice.Details[0].Pos = 1; last.Pos = 2; // the detail grid numbers the lines
            // 50 x 4.12345 = 206.17 a line, 412.34 in all, while 100 x 4.12345 rounds to 412.35.
            invoice.CurrencyRate = 4.12345m;
            OpenDetailView(application, os, invoice);

            // Saving applies the rounding: the first line keeps no difference and the last takes
            // the 0.01 that raises 412.34 to 412.35.
            os.CommitChanges();

            Assert.Equal(0m, invoice.Details[0].LocalOneCentsDiff);
            Assert.Equal(0.01m, last.LocalOneCentsDiff);
        }

        [Fact]
        public void AutoMatchAndClearMatchSplitAMatchOverTheInvoicesProjects()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100");
            Debtors debtor = Customer(os, Account(os, "300-100"));
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m);
            os.CommitChanges();
            ARReceipt receipt = os.CreateObject<ARReceipt>();
            receipt.Debtor = debtor; receipt.GLAccount = bank; receipt.Amount = 60m;
            KnockoffDetailItem item = receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == invoice);
            item.Payment = 60m;
            // The split is built over the receipt, the invoice and the line's matched record, and
            // RefreshData loads it before its view opens.
            PelriNo.Common.PayForProject split = new PelriNo.Common.PayForProject(receipt, invoice, item.MatchedData);
            split.RefreshData();
            Window window = OpenDetailView(application, os, split);
            var controller = window.GetController<PelriNo.Accounting.Controllers.Knockoff.AutoMatchProjectKnockoffItemsViewController>();

            // Auto-match spreads the line's 60 over the invoice's projects; Clear Match Project
            // then sets the total back to 0.
            controller.ActionAutoMatch.DoExecute();
            Assert.Equal(60m, split.TotalPayment);
            ((DevExpress.ExpressApp.Actions.SimpleAction)controller.Actions["Clear Match Project"]).DoExecute();
            Assert.Equal(0m, split.TotalPayment);
        }

        [Fact]
        public void SavingAReceiptNotFullyKnockedOffWarnsOrBlocksAsTheOptionSays()
        {
            IObjectSpace os = Start();
            var dialogs = new AnsweringDialogs(application);
            application.ShowViewStrategy = dialogs;
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100");
            Debtors debtor = Customer(os, Account(os, "300-100"));
            os.CommitChanges();
            Invoice(os, debtor, sales, 60m);
            // Under Warning the confirmation dialog can be accepted; under Block, set below, it
            // leaves only Cancel.
            SystemData.SetSystemData(((XPObjectSpace)os).Session, "CustomerPaymentNotFullyKnockOff", PelriNo.Enums.AllowBlockWarningControl.Warning);
            os.CommitChanges();
            ARReceipt receipt = os.CreateObject<ARReceipt>();
            receipt.Debtor = debtor; receipt.GLAccount = bank; receipt.Amount = 100m;
            // Auto-match pays the single invoice's 60, leaving 40 of the 100 unmatched, which is
            // what the save checks.
            receipt.ARMatch.AutoMatch();
            OpenDetailView(application, os, receipt);

            // A warning lets the user continue: the save goes ahead.
            os.CommitChanges();
            // AnsweringDialogs accepted the warning, so the save went through; the one shown
            // object is the confirmation dialog with its message.
            Assert.False(os.IsModified);
            Assert.Equal("The amount is not fully knock-off!", Assert.IsType<PelriNo.Accounting.BO.ConfirmationDialog>(dialogs.Shown.Single()).message);

            // A block leaves only Cancel: the save stays undone.
            SystemData.SetSystemData(((XPObjectSpace)os).Session, "CustomerPaymentNotFullyKnockOff", PelriNo.Enums.AllowBlockWarningControl.Block);
            // A change is made so that the next save runs the check again.
            receipt.Notes = "changed";
            os.CommitChanges();
            // The dialog was cancelled, so the changes stay pending; Shown now holds both dialogs.
            Assert.True(os.IsModified);
            Assert.Equal(2, dialogs.Shown.Count);
        }

        [Fact]
        public void ChangingTheBankOfAClearedMatchedReceiptAsksThenRestoresOrClearsTheMatches()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), other = Account(os, "310-100"), sales = Account(os, "500-100");
            Debtors debtor = Customer(os, Account(os, "300-100"));
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m);
            os.CommitChanges();
            ARReceipt receipt = os.CreateObject<ARReceipt>();
            receipt.Debtor = debtor; receipt.GLAccount = bank; receipt.Amount = 100m;
            receipt.ARMatch.AutoMatch();
            os.CommitChanges();
            // The receipt's bank posting is found by document and account, and a reconciliation
            // clearing it on its own transaction date is saved.
            GLTransaction posting = os.GetObjects<GLTransaction>().First(t => t.DocumentId == receipt.Id && t.GLAccount == bank);
            new BankReconciliation(posting) { ClearDate = posting.TransactionDate };
            os.CommitChanges();
            OpenDetailView(application, os, receipt);
            // Cleared so that only the prompts from the bank change are counted.
            AnsweringMessaging.Instance.Messages.Clear();

            AnsweringMessaging.Instance.Answer = System.Windows.Forms.DialogResult.No;
            // The bank change prompts; answering No puts the former bank back and keeps the match
            // of 100.
            receipt.GLAccount = other;
            AnsweringMessaging.Instance.Answer = System.Windows.Forms.DialogResult.Yes;
            Assert.Single(AnsweringMessaging.Instance.Messages);
            Assert.Equal(bank, receipt.GLAccount);
            Assert.Equal(100m, receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == invoice).Payment);

            // The second change gets the default Yes, so the matches are cleared; saving a cleared
            // document needs the option set below, and by the end there are two messages in all.
            receipt.GLAccount = other;
            SystemData.SetSystemData(((XPObjectSpace)os).Session, "AllowModifyAfterBankRecon", true); // a cleared document may be saved again
            os.CommitChanges();
            Assert.Equal(2, AnsweringMessaging.Instance.Messages.Count);
            Assert.Equal(0m, receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == invoice).Payment);
            Assert.DoesNotContain(os.GetObjects<ARMatchedData>(), m => m.PaymentId == receipt.Id);
        }

        [Fact]
        public void CloningABillingsInvoiceOffersOnlyItsOwnTypeIsNotRefusedOutsideTheStarterPackAndCopiesItsLines()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // windows stay open, not modal
            Debtors debtor = Customer(os, Account(os, "300-100"));
            GLAccount sales = Account(os, "500-100");
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m);
            invoice.Description = "Monthly billing";
            InvoiceDetails second = os.CreateObject<InvoiceDetails>();
            invoice.Details.Add(second);
            second.GLAccount = sales; second.Amount = 40m;
            PropertyManagementBilling billing = os.CreateObject<PropertyManagementBilling>();
            // The invoice, with lines of 100 and 40, is placed in the billing's list of invoices.
            billing.Details.Add(invoice);
            os.CommitChanges();
            Window window = OpenDetailView(application, os, billing);
            // The clone action of the nested list of the billing's invoices.
            var editor = ((DetailView)window.View).GetItems<DevExpress.ExpressApp.Editors.ListPropertyEditor>().Single(e => e.Frame?.View?.ObjectTypeInfo.Type == typeof(Invoices));
            // The clone action works on the nested list's current object.
            editor.ListView.CurrentObject = invoice;
            var clone = editor.Frame.GetController<DevExpress.ExpressApp.CloneObject.CloneObjectViewController>().CloneObjectAction;

            Assert.True(editor.Frame.GetController<PelriNo.Accounting.Controllers.MyCloneObjectController>().Active.ResultValue);
            Assert.Equal(typeof(Invoices), clone.Items.Single().Data);
            Assert.Equal("BO_Bill", clone.Items.Single().ImageName); // the type's image, as the accounting module sets the choice
            // The action must not be deactivated under the module key.
            Assert.True(clone.Active["IsModuleEnabled"]);
            Assert.True(clone.DoExecute(clone.Items.Single()));

            // The copy opens as the last window: a new object with the same description and fresh
            // copies of both lines, totalling 140.
            Invoices copy = Assert.IsType<Invoices>(application.ShowViewStrategy.Windows.Last().View.CurrentObject);
            Assert.NotEqual(invoice.Id, copy.Id);
            Assert.Equal("Monthly billing", copy.Description);
            Assert.Equal(new[] { 40m, 100m }, copy.Details.Select(d => d.Amount).OrderBy(a => a).ToArray());
            Assert.Equal(140m, copy.TotalAmount);
            Assert.DoesNotContain(copy.Details, d => invoice.Details.Contains(d));
        }

        [Fact]
        public void ASupplierKnockOffRowLoadsItsKnockOffWhenCurrentAndCopiesTheRemark()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // windows stay open, not modal
            GLAccount bank = Account(os, "310-000"), purchases = Account(os, "610-000");
            PelriNo.BO.AP.Creditors creditor = os.CreateObject<PelriNo.BO.AP.Creditors>();
            creditor.CompanyName = "First Supplier"; creditor.ControlAccount = Account(os, "400-000"); creditor.Currency = local;
            creditor.Term = os.CreateObject<Terms>(); creditor.Term.Term = "30 Days"; creditor.Term.Description = "30 days";
            os.CommitChanges();
            PelriNo.BO.AP.Bills bill = os.CreateObject<PelriNo.BO.AP.Bills>();
            bill.Creditor = creditor;
            PelriNo.BO.AP.BillDetails line = os.CreateObject<PelriNo.BO.AP.BillDetails>();
            bill.Details.Add(line);
            line.GLAccount = purchases; line.Amount = 100m;
            PelriNo.BO.AP.APPayment payment = os.CreateObject<PelriNo.BO.AP.APPayment>();
            payment.Creditor = creditor; payment.GLAccount = bank; payment.Amount = 60m;
            os.CommitChanges();
            // The batch is built with its constructor and its view opened before the creditor is
            // set; the creditor then yields one row, for the bill and payment.
            PelriNo.AP.APBatchKnockoff batch = new PelriNo.AP.APBatchKnockoff();
            Window window = OpenDetailView(application, os, batch);
            batch.Creditor = creditor;
            var editor = ((DetailView)window.View).GetItems<DevExpress.ExpressApp.Editors.ListPropertyEditor>().Single(e => e.PropertyName == "BatchKnockoffItems");
            BatchKnockoffItem row = batch.BatchKnockoffItems.Single();

            // Making the row current loads its knock-off, whose single line pays the bill.
            editor.ListView.CurrentObject = row;
            Assert.Equal(bill.Id, row.Knockoff.KnockoffItems.Single().PayFor.KnockoffRefId);
            // A remark set on the row is copied to the knock-off line.
            row.Remark = "Cheque 123";
            Assert.Equal("Cheque 123", row.Knockoff.KnockoffItems.Single().ARRemark);

            // Opening the row is taken over by the knock-off list: the row's own view never opens. The
            // payment is looked up by key in the database view VW_Documents, which the in-memory
            // store does not have, so no document opens here.
            Assert.True(editor.Frame.GetController<DevExpress.ExpressApp.SystemModule.ListViewProcessCurrentObjectController>().ProcessCurrentObjectAction.DoExecute());
            Assert.Empty(application.ShowViewStrategy.Windows);
        }

        [Fact]
        public void AForexMatchGetsTheLaterDocumentDateAsPostingDateAndDatesBeforeTheCutoffOrOutsideThePeriodAreRefused()
        {
            IObjectSpace os = Start();
            var dialogs = new AnsweringDialogs(application);
            application.ShowViewStrategy = dialogs;
            Currencies usd = os.CreateObject<Currencies>();
            usd.CurrencyCode = "USD"; usd.Description = "US Dollar"; usd.IsForeign = true;
            usd.DefaultPurchaseRate = usd.DefaultSalesRate = 4m;
            usd.ForexGainAccount = Account(os, "530-000"); usd.ForexLossAccount = Account(os, "930-000");
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100");
            Debtors debtor = Customer(os, Account(os, "300-100"));
            debtor.Currency = usd;
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m);
            // The invoice is at 4 and the receipt below at 4.2 with a later date, so the match
            // posts a forex difference.
            invoice.DocDate = new DateTime(2026, 3, 2); invoice.CurrencyRate = 4m;
            os.CommitChanges();
            ARReceipt receipt = os.CreateObject<ARReceipt>();
            receipt.Debtor = debtor; receipt.GLAccount = bank; receipt.Amount = 100m;
            receipt.DocDate = new DateTime(2026, 3, 20); receipt.CurrencyRate = 4.2m;
            OpenDetailView(application, os, receipt.ARMatch);
            KnockoffDetailItem item = receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == invoice);
            item.Payment = 100m;

            // The save shows the forex posting date dialog, which AnsweringDialogs accepts; its
            // single item proposes the receipt's date, the later of the two, and the save
            // completes.
            os.CommitChanges();
            var forex = Assert.IsType<PelriNo.Accounting.SetForexGainLossPostingDate>(dialogs.Shown.Single());
            Assert.Equal(new DateTime(2026, 3, 20), Assert.Single(forex.Items).ForexPostingDate);
            Assert.False(os.IsModified);

            item.MatchedData.ForexPostingDate = new DateTime(1999, 12, 31); // before the accounts' cut-off (January 2000)
            AnsweringMessaging.Instance.Messages.Clear();
            // A date before the cut-off is refused with a message keyed InvalidForexPostingDate,
            // and the save stays pending.
            os.CommitChanges();
            Assert.True(os.IsModified);
            Assert.Equal("InvalidForexPostingDate", AnsweringMessaging.Instance.Messages.Single()); // the message's key: no localized texts here

            // A date outside the default posting period is refused (by the match's posting-period rule, checked first).
            item.MatchedData.ForexPostingDate = new DateTime(2026, 3, 25);
            // A separate unit of work on the same data layer moves the default period's start past
            // the chosen date, outside the test's object space.
            using (UnitOfWork uow = new UnitOfWork(((XPObjectSpace)os).Session.DataLayer))
            {
                uow.Query<ValidPostingPeriods>().Single(p => p.IsFirstLevel).ValidDateFrom = new DateTime(2026, 4, 1); // the default period the updater made
                uow.CommitChanges();
            }
            // The posting-period rule throws a validation exception whose text, double space
            // included, names the date.
            var refused = Assert.Throws<DevExpress.Persistent.Validation.ValidationException>(() => os.CommitChanges());
            Assert.Contains("Forex Posting Date  is not in valid posting period", refused.Message);
        }

        [Fact]
        public void PickingACustomerOverTheCreditLimitIsNotCheckedWhileTheLicenceCheckRefuses()
        {
            IObjectSpace os = Start();
            var dialogs = new AnsweringDialogs(application);
            application.ShowViewStrategy = dialogs;
            GLAccount sales = Account(os, "500-100");
            Debtors debtor = Customer(os, Account(os, "300-100"));
            os.CommitChanges();
            PelriNo.BO.Others.CreditControl limit = os.CreateObject<PelriNo.BO.Others.CreditControl>();
            // A limit of 10 on the customer's account, read back through the customer's
            // CreditLimit.
            limit.GLAccount = debtor.GLAccount; limit.CreditLimit = 10m;
            SystemData.SetSystemData(((XPObjectSpace)os).Session, "CreditLimitCheckingAfterSelectCustomer", true);
            os.CommitChanges();
            Assert.Equal(10m, debtor.CreditLimit);
            // The invoice starts with no customer, so picking one later is what fires the check.
            Invoices invoice = Invoice(os, null, sales, 100m);
            // The check works in nested document views, as in a list's detail pane.
            DetailView view = application.CreateDetailView(os, invoice, false);
            Window window = application.CreateWindow(TemplateContext.View, null, true);
            window.SetView(view);
            view.CreateControls();
            Assert.True(window.GetController<PelriNo.Accounting.Controllers.CreditLimitController>().Active.ResultValue);
            // The module check reports the advanced modules as not enabled, which is why the check
            // below is skipped although the controller is active.
            Assert.False(PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(PelriNo.Sys.ModuleValue2.AdvancedAccountingModules, SYSAVEL.ERP.Sys.Plugin.Base.ModuleType.ERP));

            invoice.Debtor = debtor;
            os.CommitChanges();

            // No dialog was shown and the save completed, though 100 exceeds the limit of 10.
            Assert.Empty(dialogs.Shown);
            Assert.False(os.IsModified);
        }

        [Fact]
        public void ASavedInvoiceOpensAgainInItsDetailViewAndShowsWhoCreatedIt()
        {
            IObjectSpace os = Start();
            Debtors debtor = Customer(os, Account(os, "300-100"));
            GLAccount sales = Account(os, "500-100");
            os.CommitChanges();
            Window window = OpenDetailView(application, os, Invoice(os, debtor, sales, 100m));
            // Saving through the action, as a user does, fills the creator field.
            window.GetController<DevExpress.ExpressApp.SystemModule.ModificationsController>().SaveAction.DoExecute();

            // A new object space reads the saved invoice back, so the field shows the stored user
            // name, which must equal AdminUserName.
            IObjectSpace again = application.CreateObjectSpace();
            var view = (DetailView)OpenDetailView(application, again, again.GetObject(window.View.CurrentObject)).View;
            Assert.Equal(PelriNoWinApplication.AdminUserName, ((DevExpress.ExpressApp.Editors.PropertyEditor)view.FindItem("FirstCreatedUser")).PropertyValue);
        }

        [Fact]
        public void AnInvoiceLineOpenedOrAddedInItsOwnWindowIsSavedAndClosedIntoTheInvoiceOnlyUntilTheInvoiceIsSaved()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // windows stay open, not modal
            Debtors debtor = Customer(os, Account(os, "300-100"));
            GLAccount sales = Account(os, "500-100");
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m);
            os.CommitChanges();
            Window window = OpenDetailView(application, os, invoice);
            // The frame of the invoice's Details list, whose current line is opened below.
            Frame details = ((DetailView)window.View).GetItems<DevExpress.ExpressApp.Editors.ListPropertyEditor>().Single(e => e.PropertyName == "Details").Frame;
            ((ListView)details.View).CurrentObject = invoice.Details.Single();
            var add = details.GetController<NewObjectViewController>().NewObjectAction;

            // The line opened as the list opens it, then a new one, each saved and closed in its own window.
            Assert.True(details.GetController<ListViewProcessCurrentObjectController>().ProcessCurrentObjectAction.DoExecute());
            // Each line is edited and saved in its own window and the invoice's net total follows
            // at once: 100 replaced by 150, then 150 + 40 = 190.
            SaveAndClose(150m);
            Assert.Equal(150m, invoice.NetTotalAmountLocal);
            Assert.True(add.DoExecute(add.Items.Single()));
            SaveAndClose(40m);

            Assert.Equal(new[] { 40m, 150m }, invoice.Details.Select(d => d.NetAmountLocal).OrderBy(a => a).ToArray());
            Assert.Equal(190m, invoice.NetTotalAmountLocal);
            // A separate object space still reads 100 until the invoice itself is saved, after
            // which it reads 190.
            Assert.Equal(100m, application.CreateObjectSpace().GetObjectByKey<Invoices>(invoice.Id).NetTotalAmountLocal);
            window.GetController<ModificationsController>().SaveAction.DoExecute();
            Assert.Equal(190m, application.CreateObjectSpace().GetObjectByKey<Invoices>(invoice.Id).NetTotalAmountLocal);

            // Edits the last window's line in that window's own object space, so the sales account
            // is fetched into it, then runs Save and Close.
            void SaveAndClose(decimal amount)
            {
                Window line = application.ShowViewStrategy.Windows.Last();
                var detail = (InvoiceDetails)line.View.CurrentObject;
                detail.GLAccount = line.View.ObjectSpace.GetObject(sales); detail.Amount = amount;
                line.GetController<ModificationsController>().SaveAndCloseAction.DoExecute();
            }
        }

        [Fact]
        public void SavingRecordsTheLastModifierAndAPrintedQuotationIsRefusedToAUserWithoutTheRight()
        {
            IObjectSpace os = Start();
            application.ShowViewStrategy = new ShowViewStrategyBase(application); // the supervisor's dialog stays open, unanswered
            Debtors debtor = Customer(os, Account(os, "300-100"));
            os.CommitChanges();
            PelriNo.BO.Sales.Quotations quotation = os.CreateObject<PelriNo.BO.Sales.Quotations>();
            quotation.Debtor = debtor;
            OpenDetailView(application, os, quotation);
            // The save writes a DocumentInfo row keyed by the quotation's id as text, with the
            // current user as last modifier.
            os.CommitChanges();
            DocumentInfo info = os.GetObjects<DocumentInfo>().Single(i => i.DocumentId == quotation.Id.ToString());
            Assert.Equal(SecuritySystem.CurrentUserId.ToString(), info.LastModifiedUserId);
            // A print count of 1 marks the quotation as printed.
            info.PrintCount = 1;
            os.CommitChanges();

            // A clerk with one empty role becomes the current user, lacking the right to change
            // printed documents.
            var clerk = os.CreateObject<DevExpress.ExpressApp.Security.Strategy.SecuritySystemUser>();
            clerk.UserName = "Clerk";
            clerk.Roles.Add(os.CreateObject<DevExpress.ExpressApp.Security.Strategy.SecuritySystemRole>());
            os.CommitChanges();
            SecuritySystem.SetInstance(new DevExpress.ExpressApp.Security.SecurityStrategy { User = clerk, UserId = clerk.Oid, UserName = clerk.UserName });
            quotation.Notes = "changed after printing";

            // The save is refused with a user-friendly exception, and a permission verification
            // dialog stays open as the only window.
            var refused = Assert.Throws<UserFriendlyException>(() => os.CommitChanges());
            Assert.Equal("Printed documents are not allowed to be modify. Please check User's access right.", refused.Message);
            Assert.IsType<PelriNo.Security.PermissionVerification>(application.ShowViewStrategy.Windows.Single().View.CurrentObject);
        }
    }
}
