/*
 * Exercises ledger posting through the application's object spaces. Every test calls Start, which
 * runs the base setup and stores forex gain and loss accounts on the local currency. It then
 * creates documents, commits them and reads back the GLTransaction rows whose DocumentId matches
 * the document. Journals, cash book payments and receipts, customer and supplier invoices and
 * notes, deposits, knock-off receipts and journal service tax are checked against totals, tax,
 * rounding, posting periods, tax returns, the transaction limit and bank reconciliation clear
 * dates. Some tests write through a separate UnitOfWork or read through a fresh object space, so
 * they see only committed data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using PelriNo.BO;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Posting;
using PelriNo.BO.Purchase;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    /// <summary>
    /// Every test builds its own accounts and documents after Start. Helpers such as Account,
    /// Customer, Invoice, Line, local, application, OpenDetailView and Pick come from ProgramTests
    /// and are relied on only as the calls here use them.
    /// </summary>
    public class LedgerJobsTests : ProgramTests
    {
        protected override IObjectSpace Start()
        {
            // The base object space is returned to the test, so all later documents in a test
            // share it unless the test opens another.
            IObjectSpace os = base.Start();
            // The local currency gets a gain account and a loss account.
            // AnAccountUsedByACurrencyLinkIsInUse depends on the gain account being linked here.
            local.ForexGainAccount = Account(os, "530-000");
            local.ForexLossAccount = Account(os, "930-000");
            // Committed here so that object spaces created later, and the UnitOfWork blocks that
            // read the currency by key, find the links already stored.
            os.CommitChanges();
            return os;
        }

        [Fact]
        public void JournalBalancesAndPostsToTheLedger()
        {
            // Balanced case first: one debit line and one credit line of 100 each should produce
            // exactly two ledger rows.
            IObjectSpace os = Start();
            GLAccount cash = Account(os, "300-000"), sales = Account(os, "500-000");
            Journal jv = os.CreateObject<Journal>();
            Line(os, jv, cash, 100m, 0m);
            Line(os, jv, sales, 0m, 100m);
            os.CommitChanges();

            var glt = Postings(os, jv.Id);
            Assert.Equal(2, glt.Count);
            Assert.Equal(100m, glt.Sum(t => t.DebitLocal));
            // Double-entry check used throughout the class: the local debits of a document's rows
            // must equal its local credits.
            Assert.Equal(glt.Sum(t => t.DebitLocal), glt.Sum(t => t.CreditLocal));

            // The second journal is created in the same object space after the first commit, so
            // the refused commit carries only this unbalanced document.
            Journal unbalanced = os.CreateObject<Journal>();
            Line(os, unbalanced, cash, 100m, 0m);
            Line(os, unbalanced, sales, 0m, 90m);
            // The lines differ by 10 (100 debit against 90 credit). Any exception type is
            // accepted, but its message must carry the balance wording.
            var refused = Assert.ThrowsAny<Exception>(() => os.CommitChanges());
            Assert.Contains("is not tally", refused.Message);
        }

        /// <summary>
        /// Fetches every GLTransaction and filters by DocumentId with LINQ after the fetch. Each
        /// document's Id is the key its ledger rows carry, so one document's rows can be picked out
        /// among all others.
        /// </summary>
        System.Collections.Generic.List<GLTransaction> Postings(IObjectSpace os, Guid docId) =>
            os.GetObjects<GLTransaction>().Where(t => t.DocumentId == docId).ToList();

        [Fact]
        public void CashBookPaymentAndReceiptWithBankChargePostToTheLedger()
        {
            IObjectSpace os = Start();
            // The payment and the receipt both draw on the same bank account, but their rows are
            // told apart by document Id.
            GLAccount bank = Account(os, "310-000"), rent = Account(os, "900-000"), income = Account(os, "510-000"), charges = Account(os, "905-000");

            Payment payment = os.CreateObject<Payment>();
            payment.GLAccount = bank;
            // The detail is added to its parent before its account and amount are set, the same
            // order every document in these tests uses.
            PaymentDetail paid = os.CreateObject<PaymentDetail>();
            payment.Details.Add(paid);
            paid.GLAccount = rent;
            paid.Amount = 50m;

            Receipt receipt = os.CreateObject<Receipt>();
            receipt.GLAccount = bank;
            ReceiptDetail received = os.CreateObject<ReceiptDetail>();
            receipt.Details.Add(received);
            received.GLAccount = income;
            received.Amount = 200m;
            // The bank charge is set by hand here.
            // ReceiptBankChargeFollowsTheBanksPercentageSetting covers the charge being filled in
            // from the bank's setting instead.
            receipt.BankChargesAccount = charges;
            receipt.BankChargesAmount = 2m;
            os.CommitChanges();

            var paymentGL = Postings(os, payment.Id);
            // A payment debits the expense line's account and credits the bank: 50 on each side.
            Assert.Equal(50m, paymentGL.Single(t => t.GLAccount == rent).DebitLocal);
            Assert.Equal(50m, paymentGL.Single(t => t.GLAccount == bank).CreditLocal);

            var receiptGL = Postings(os, receipt.Id);
            Assert.Equal(200m, receiptGL.Single(t => t.GLAccount == income).CreditLocal);
            // Summed with Where rather than Single, so the check holds whether the 2 charge lands
            // on one row or is split across several.
            Assert.Equal(2m, receiptGL.Where(t => t.GLAccount == charges).Sum(t => t.DebitLocal));
            // With the charge the receipt still balances. Debits are the bank row(s) plus the 2
            // charge, against the 200 income credit.
            Assert.Equal(receiptGL.Sum(t => t.DebitLocal), receiptGL.Sum(t => t.CreditLocal));
        }

        /// <summary>
        /// Builds an unsaved 6% output tax code, SR, linked to the given account. Callers commit it
        /// with their own changes, and some tests alter its code, output flag, description or
        /// active state afterwards.
        /// </summary>
        TaxCodes OutputTax(IObjectSpace os, GLAccount account)
        {
            TaxCodes tax = os.CreateObject<TaxCodes>();
            tax.TaxCode = "SR"; tax.Description = "Standard-rated";
            // The tax type is fetched by a key the TaxTypes class defines, so the code reuses the
            // stored standard-rated type rather than creating one.
            tax.TaxType = os.GetObjectByKey<TaxTypes>(TaxTypes.StandardRatedKey); tax.TaxRate = 0.06m; tax.IsOutputTax = true; tax.GLAccount = account;
            return tax;
        }

        [Fact]
        public void CustomerInvoiceComputesTaxTotalsAndCashRoundingAndPosts()
        {
            IObjectSpace os = Start();
            GLAccount debtors = Account(os, "300-100"), income = Account(os, "500-100"), taxAccount = Account(os, "400-100"), rounding = Account(os, "500-900");
            TaxCodes tax = OutputTax(os, taxAccount);
            // The customer is created against the account the test calls debtors, but the
            // receivable is asserted on debtor.GLAccount, the customer's own account.
            Debtors debtor = Customer(os, debtors);
            os.CommitChanges();

            Invoices invoice = os.CreateObject<Invoices>();
            invoice.Debtor = debtor;
            invoice.RoundingAdjustmentAccount = rounding;
            InvoiceDetails first = os.CreateObject<InvoiceDetails>();
            invoice.Details.Add(first);
            // Each line copies the rate from the tax code: here 100 at 0.06 gives a tax of 6.
            first.GLAccount = income; first.TaxCode = tax; first.TaxRate = tax.TaxRate; first.Amount = 100m;
            InvoiceDetails second = os.CreateObject<InvoiceDetails>();
            invoice.Details.Add(second);
            // 20.31 at 0.06 gives 1.2186, which the assertion below shows stored as 1.22.
            second.GLAccount = income; second.TaxCode = tax; second.TaxRate = tax.TaxRate; second.Amount = 20.31m;
            // Rounding is switched on after the lines exist; the rounding adjustment is then
            // asserted on the document before any commit.
            invoice.IsRounding = true;

            Assert.Equal(6m, first.TaxAmount);
            Assert.Equal(1.22m, second.TaxAmount);
            // Net total is 100 + 6 + 20.31 + 1.22 = 127.53.
            Assert.Equal(127.53m, invoice.NetTotalAmount);
            // The 0.02 adjustment lifts 127.53 to 127.55, the figure later posted to the
            // customer's receivable.
            Assert.Equal(0.02m, invoice.RoundingAdjustment);
            os.CommitChanges();

            // Quantity, price and discount are on the stock lines of the sales invoice.
            PelriNo.BO.Sales.SalesInvoices sales = os.CreateObject<PelriNo.BO.Sales.SalesInvoices>();
            sales.Debtor = debtor;
            PelriNo.BO.Sales.SalesInvoiceDetails line = os.CreateObject<PelriNo.BO.Sales.SalesInvoiceDetails>();
            sales.SalesInvoiceDetailsCollection.Add(line);
            line.Stock = os.CreateObject<PelriNo.BO.Stock.Stocks>();
            line.Qty = 2m; line.UnitPrice = 100m; line.Discount = "10%+5"; line.TaxCode = tax; line.TaxRate = tax.TaxRate;
            // Amount is qty times unit price: 2 × 100 = 200, before any discount.
            Assert.Equal(200m, line.Amount);
            // The discount string combines 10% of 200 (20) with a further 5, for 25 in all.
            Assert.Equal(25m, line.DiscountAmount);
            // Tax is on the discounted amount: (200 − 25) × 0.06 = 175 × 0.06 = 10.50.
            Assert.Equal(10.50m, line.TaxAmount);
            // Net total is 175 + 10.50 = 185.50. The sales invoice is never committed, so only its
            // computed values are checked.
            Assert.Equal(185.50m, sales.NetTotalAmount);

            var glt = Postings(os, invoice.Id);
            // The customer's receivable is posted to its own account under the control account.
            Assert.Equal(127.55m, glt.Single(t => t.GLAccount == debtor.GLAccount).DebitLocal);
            // The rounding adjustment is posted as a credit of 0.02, so the 127.55 debit still
            // balances against income, tax and rounding.
            Assert.Equal(0.02m, glt.Single(t => t.GLAccount == rounding).CreditLocal);
            // Tax credits add up to 6 + 1.22 = 7.22 across the two lines.
            Assert.Equal(7.22m, glt.Where(t => t.GLAccount == taxAccount).Sum(t => t.CreditLocal));
            Assert.Equal(glt.Sum(t => t.DebitLocal), glt.Sum(t => t.CreditLocal));
        }

        /// <summary>
        /// Adds a supplier-side detail of any type derived from APDocDetail to a non-generic detail
        /// list, then sets account, tax code, rate from the code, and amount. Bills, debit notes
        /// and credit notes can therefore share one helper.
        /// </summary>
        T SupplierLine<T>(IObjectSpace os, System.Collections.IList details, GLAccount account, TaxCodes tax, decimal amount) where T : PelriNo.BO.SharedPart.APDocDetail
        {
            T line = os.CreateObject<T>();
            details.Add(line);
            line.GLAccount = account; line.TaxCode = tax; line.TaxRate = tax.TaxRate; line.Amount = amount;
            return line;
        }

        [Fact]
        public void SupplierBillDebitNoteAndCreditNoteComputeAndPost()
        {
            IObjectSpace os = Start();
            GLAccount creditors = Account(os, "400-000"), purchases = Account(os, "610-000"), taxAccount = Account(os, "300-200");
            // The SR output code is reused and turned into an input code, TX, by clearing
            // IsOutputTax. The rate stays 0.06.
            TaxCodes tax = OutputTax(os, taxAccount);
            tax.TaxCode = "TX"; tax.IsOutputTax = false;
            Terms term = os.CreateObject<Terms>();
            term.Term = "30 Days"; term.Description = "30 days";
            // Control account, currency and term are set on the supplier before any document
            // refers to it.
            Creditors creditor = os.CreateObject<Creditors>();
            creditor.CompanyName = "First Supplier";
            creditor.ControlAccount = creditors; creditor.Currency = local; creditor.Term = term;
            os.CommitChanges();

            Bills bill = os.CreateObject<Bills>();
            bill.Creditor = creditor;
            SupplierLine<BillDetails>(os, bill.Details, purchases, tax, 150m);
            SupplierLine<BillDetails>(os, bill.Details, purchases, tax, 50m);
            APDN debitNote = os.CreateObject<APDN>();
            debitNote.Creditor = creditor;
            SupplierLine<APDNDetails>(os, debitNote.Details, purchases, tax, 50m);
            APCN creditNote = os.CreateObject<APCN>();
            creditNote.Creditor = creditor;
            SupplierLine<APCNDetails>(os, creditNote.Details, purchases, tax, 30m);
            // The bill's net total is (150 + 50) × 1.06 = 212.
            Assert.Equal(212m, bill.NetTotalAmount);
            // The debit note's net total is 50 + 3 tax = 53.
            Assert.Equal(53m, debitNote.NetTotalAmount);
            // The credit note's net total is 30 + 1.80 tax = 31.80.
            Assert.Equal(31.80m, creditNote.NetTotalAmount);
            os.CommitChanges();

            var billGL = Postings(os, bill.Id);
            // A bill credits the supplier's own account with its 212 total and debits input tax of
            // 150 × 0.06 + 50 × 0.06 = 12.
            Assert.Equal(212m, billGL.Single(t => t.GLAccount == creditor.GLAccount).CreditLocal);
            Assert.Equal(12m, billGL.Where(t => t.GLAccount == taxAccount).Sum(t => t.DebitLocal));
            // A debit note posts to the supplier on the same credit side as a bill.
            Assert.Equal(53m, Postings(os, debitNote.Id).Single(t => t.GLAccount == creditor.GLAccount).CreditLocal);
            var creditNoteGL = Postings(os, creditNote.Id);
            // A credit note reverses the side: it debits the supplier 31.80 and credits purchases
            // with the 30 net amount.
            Assert.Equal(31.80m, creditNoteGL.Single(t => t.GLAccount == creditor.GLAccount).DebitLocal);
            Assert.Equal(30m, creditNoteGL.Single(t => t.GLAccount == purchases).CreditLocal);
            // Another object space reads the committed bill back with its two lines and totals.
            Bills reloaded = application.CreateObjectSpace().GetObjectByKey<Bills>(bill.Id);
            // Amounts are sorted before comparison because the reloaded detail order is not relied
            // on.
            Assert.Equal(new[] { 150m, 50m }, reloaded.Details.Select(d => d.Amount).OrderByDescending(a => a));
            Assert.Equal(212m, reloaded.NetTotalAmount);

            // Accrued payables are a licensed module: an unlicensed installation refuses it, so a
            // goods received note marked for accrual posts nothing for its bill to reverse.
            PelriNo.BO.Purchase.GoodsReceivedNotes grn = os.CreateObject<PelriNo.BO.Purchase.GoodsReceivedNotes>();
            // The goods received note has a supplier but no lines; only the accrual flag matters
            // to this check.
            grn.Creditor = creditor;
            grn.IsPostAccruedAP = true;
            os.CommitChanges();
            // Checks the module state first, so the empty ledger below is tied to the module being
            // off.
            Assert.False(PelriNo.Sys.SysaVelModuleHelper.IsModuleEnabled(PelriNo.Sys.ModuleValue2.PurchaseAccruedAP));
            Assert.Empty(Postings(os, grn.Id));
        }

        [Fact]
        public void ReceiptKnocksOffInvoicesAutoMatchesAndAnEditedInvoiceLosesItsMatches()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100"), debtors = Account(os, "300-100");
            Debtors debtor = Customer(os, debtors);
            // With AllowModifyAfterKnockOff stored as "True", the invoice edit at the end of this
            // test may commit even though the invoice is matched.
            SystemData allowModify = os.CreateObject<SystemData>();
            allowModify.SystemDataCode = "AllowModifyAfterKnockOff"; allowModify.SystemDataValue = "True";
            os.CommitChanges();
            // Each invoice is committed in its own save before the receipt is built, so both
            // appear in the receipt's knock-off list.
            Invoices first = Invoice(os, debtor, sales, 100m);
            os.CommitChanges();
            Invoices second = Invoice(os, debtor, sales, 50m);
            os.CommitChanges();

            ARReceipt receipt = os.CreateObject<ARReceipt>();
            // Setting the debtor fills ARMatch.KnockoffItems with that customer's open documents;
            // the test then picks items by PayFor.
            receipt.Debtor = debtor; receipt.GLAccount = bank; receipt.Amount = 120m;
            receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == first).Payment = 100m;
            // The 120 receipt is split 100 to the first invoice and 20 to the 50 invoice, leaving
            // 30 open on the second.
            receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == second).Payment = 20m;
            os.CommitChanges();

            // The next receipt's knock-off list shows what is still outstanding; auto-match fills it.
            ARReceipt rest = os.CreateObject<ARReceipt>();
            rest.Debtor = debtor; rest.GLAccount = bank; rest.Amount = 40m;
            Assert.Equal(0m, rest.ARMatch.KnockoffItems.Where(i => i.PayFor == first).Sum(i => i.Outstanding));
            KnockoffDetailItem open = rest.ARMatch.KnockoffItems.Single(i => i.PayFor == second);
            Assert.Equal(30m, open.Outstanding);
            // Auto-match applies the 40 receipt to what is open: all 30 goes to the second
            // invoice.
            rest.ARMatch.AutoMatch();
            Assert.Equal(30m, open.Payment);
            Assert.Equal(0m, open.Outstanding);
            // The 40 − 30 = 10 the receipt could not place stays unmatched.
            Assert.Equal(10m, rest.UnmatchAmount);
            os.CommitChanges();

            // Changing the second invoice's first line from 50 to 60 is allowed by the stored
            // option, and the commit drops every match against that invoice.
            second.Details[0].Amount = 60m;
            os.CommitChanges();
            Assert.Empty(os.GetObjects<ARMatchedData>().Where(m => m.PayForId == second.Id));
            // The first invoice is untouched and keeps its single match from the first receipt.
            Assert.Single(os.GetObjects<ARMatchedData>().Where(m => m.PayForId == first.Id));
        }

        [Fact]
        public void AnUnregisteredInstallationPostsUpToItsTransactionLimitAndNoFurther()
        {
            IObjectSpace os = Start();
            GLAccount cash = Account(os, "300-000"), sales = Account(os, "500-000");
            // A thousand earlier postings, written straight to the store.
            using (UnitOfWork uow = new UnitOfWork(((XPObjectSpace)os).Session.DataLayer))
            {
                GLAccount account = uow.GetObjectByKey<GLAccount>(cash.Id);
                Currencies currency = uow.GetObjectByKey<Currencies>(local.Id);
                for (int i = 0; i < 1000; i++)
                {
                    GLTransaction earlier = new GLTransaction(uow);
                    // Each row gets a fresh Guid as both DocumentId and SourceKey, so none of them
                    // shows up when the test reads postings by the journal's Id.
                    earlier.GLAccount = account; earlier.Currency = currency; earlier.DocumentId = earlier.SourceKey = Guid.NewGuid(); earlier.DebitLocal = 1m;
                }
                // One commit stores all 1000 rows before the first journal below is created.
                uow.CommitChanges();
            }

            // At the limit of 1000 a journal still posts; past it the next one is refused.
            Journal atLimit = os.CreateObject<Journal>();
            Line(os, atLimit, cash, 10m, 0m);
            Line(os, atLimit, sales, 0m, 10m);
            os.CommitChanges();
            // The journal at the limit posts both of its rows.
            Assert.Equal(2, Postings(os, atLimit.Id).Count);

            Journal pastLimit = os.CreateObject<Journal>();
            Line(os, pastLimit, cash, 10m, 0m);
            Line(os, pastLimit, sales, 0m, 10m);
            // The second journal is refused with a UserFriendlyException, not a validation error,
            // carrying the limit message.
            var refused = Assert.Throws<UserFriendlyException>(() => os.CommitChanges());
            Assert.Contains("Transaction Limit Reached", refused.Message);
        }

        [Fact]
        public void RepostingReplacesTheLedgerRowsAndCancellingRemovesThem()
        {
            IObjectSpace os = Start();
            GLAccount cash = Account(os, "300-000"), sales = Account(os, "500-000");
            Journal jv = os.CreateObject<Journal>();
            Line(os, jv, cash, 100m, 0m);
            Line(os, jv, sales, 0m, 100m);
            os.CommitChanges();

            // The foreign amounts of both lines drop from 100 to 60 so the journal stays balanced
            // on resave.
            jv.Details[0].DebitForeign = 60m;
            jv.Details[1].CreditForeign = 60m;
            os.CommitChanges();
            // Still two rows after the resave, not four: reposting replaces the earlier rows
            // instead of adding to them.
            Assert.Equal(2, Postings(os, jv.Id).Count);
            Assert.Equal(60m, Postings(os, jv.Id).Sum(t => t.DebitLocal));

            // Cancelling a posted journal and saving leaves no ledger rows for it.
            jv.IsCancelled = true;
            os.CommitChanges();
            Assert.Empty(Postings(os, jv.Id));
        }

        [Fact]
        public void KnockOffIsCappedAndAMatchedInvoiceIsNotModifiedWithoutTheOption()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100"), debtors = Account(os, "300-100");
            // No AllowModifyAfterKnockOff setting is stored here, unlike
            // ReceiptKnocksOffInvoicesAutoMatchesAndAnEditedInvoiceLosesItsMatches, so the final
            // edit is refused.
            Debtors debtor = Customer(os, debtors);
            os.CommitChanges();
            Invoices invoice = Invoice(os, debtor, sales, 100m);
            os.CommitChanges();

            // An entry is cut to what the receipt has left, then to what the invoice has left.
            ARReceipt receipt = os.CreateObject<ARReceipt>();
            receipt.Debtor = debtor; receipt.GLAccount = bank; receipt.Amount = 80m;
            KnockoffDetailItem item = receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == invoice);
            // 500 is more than both the receipt (80) and the invoice (100), so it is cut to the
            // receipt's 80.
            item.Payment = 500m;
            Assert.Equal(80m, item.Payment);
            os.CommitChanges();
            ARReceipt more = os.CreateObject<ARReceipt>();
            more.Debtor = debtor; more.GLAccount = bank; more.Amount = 100m;
            item = more.ARMatch.KnockoffItems.Single(i => i.PayFor == invoice);
            // The second receipt has 100 but the invoice has only 100 − 80 = 20 left, so 500 is
            // cut to 20.
            item.Payment = 500m;
            Assert.Equal(20m, item.Payment);
            os.CommitChanges();

            // The invoice is now fully knocked off; changing its line is refused when the object
            // space commits.
            invoice.Details[0].Amount = 90m;
            var refused = Assert.Throws<ValidationException>(() => os.CommitChanges());
            Assert.Contains("is already knocked-off. Modification is not allowed.", refused.Message);
        }

        [Fact]
        public void ReceiptBankChargeFollowsTheBanksPercentageSetting()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), income = Account(os, "510-000"), charges = Account(os, "905-000");
            BankAccountSettings setting = os.CreateObject<BankAccountSettings>();
            // The bank setting is keyed by the bank's GL account and gives the charges account and
            // a percentage string.
            setting.GLAccount = bank; setting.BankChargesAccount = charges; setting.BankCharges = "1%";
            os.CommitChanges();

            Receipt receipt = os.CreateObject<Receipt>();
            receipt.GLAccount = bank;
            ReceiptDetail received = os.CreateObject<ReceiptDetail>();
            receipt.Details.Add(received);
            received.GLAccount = income;
            // Setting the receipt's bank account and then its detail amount fills in the charges
            // account and the amount from the setting.
            received.Amount = 250m;
            Assert.Equal(charges, receipt.BankChargesAccount);
            // The charge is 1% of the 250 detail amount, giving 2.50.
            Assert.Equal(2.50m, receipt.BankChargesAmount);
            os.CommitChanges();
            // The filled-in charge is posted as a 2.50 debit to the charges account.
            Assert.Equal(2.50m, Postings(os, receipt.Id).Where(t => t.GLAccount == charges).Sum(t => t.DebitLocal));
        }

        [Fact]
        public void ReceiptKeepsItsBankChargeWhenItsCustomerIsCleared()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), income = Account(os, "510-000"), charges = Account(os, "905-000");
            Debtors debtor = Customer(os, Account(os, "300-100"));
            os.CommitChanges();

            Receipt receipt = os.CreateObject<Receipt>();
            receipt.GLAccount = bank;
            // The customer is set before the charge and cleared after it; the charge entered in
            // between must survive the clearing.
            receipt.Debtor = debtor;
            ReceiptDetail received = os.CreateObject<ReceiptDetail>();
            receipt.Details.Add(received);
            received.GLAccount = income;
            received.Amount = 200m;
            receipt.BankChargesAccount = charges;
            receipt.BankChargesAmount = 2m;
            // Clearing the customer last is the step under test; the posted charge below shows the
            // 2 was kept.
            receipt.Debtor = null;
            os.CommitChanges();
            Assert.Equal(2m, Postings(os, receipt.Id).Where(t => t.GLAccount == charges).Sum(t => t.DebitLocal));
        }

        [Fact]
        public void AJournalOffByOneCentIsBalancedInTheTaxOfItsLastCreditLine()
        {
            IObjectSpace os = Start();
            GLAccount cash = Account(os, "300-000"), sales = Account(os, "500-000"), taxAccount = Account(os, "400-100");
            TaxCodes tax = OutputTax(os, taxAccount);
            Journal jv = os.CreateObject<Journal>();
            // The debit side is 106.01, one cent more than the two taxed credits of 50 + 3 each
            // add up to.
            Line(os, jv, cash, 106.01m, 0m);
            foreach (decimal amount in new[] { 50m, 50m })
            {
                // The credit line is created empty, and its amount is set after its tax code.
                JournalDetail line = Line(os, jv, sales, 0m, 0m);
                line.TaxCode = tax; line.CreditForeign = amount;
            }
            os.CommitChanges();

            var glt = Postings(os, jv.Id);
            // The 6 of tax from the two lines is raised to 6.01, so the spare cent lands in tax,
            // on the last credit line per the test's name.
            Assert.Equal(6.01m, glt.Where(t => t.GLAccount == taxAccount).Sum(t => t.CreditLocal));
            Assert.Equal(106.01m, glt.Sum(t => t.CreditLocal));
            // Both sides come to 106.01, so the journal balances and posts.
            Assert.Equal(106.01m, glt.Sum(t => t.DebitLocal));
        }

        [Fact]
        public void ATaxedJournalInsideASubmittedTaxReturnIsRefused()
        {
            IObjectSpace os = Start();
            GLAccount cash = Account(os, "300-000"), sales = Account(os, "500-000"), taxAccount = Account(os, "400-100");
            TaxCodes tax = OutputTax(os, taxAccount);
            PelriNo.GST.BO.TaxReturns taxReturn = os.CreateObject<PelriNo.GST.BO.TaxReturns>();
            taxReturn.TaxableStartDate = new DateTime(2026, 1, 1);
            taxReturn.TaxableEndDate = new DateTime(2026, 1, 31);
            // The return covers January 2026 and is saved as submitted, before any journal inside
            // it exists.
            taxReturn.Status = PelriNo.GST.BO.TaxReturnStatus.Submitted;
            os.CommitChanges();

            // A journal without tax in the period is not a tax transaction: it posts.
            Journal untaxed = os.CreateObject<Journal>();
            untaxed.DocDate = new DateTime(2026, 1, 15);
            Line(os, untaxed, cash, 100m, 0m);
            Line(os, untaxed, sales, 0m, 100m);
            os.CommitChanges();

            // This journal has the same January date as the untaxed one, but carries a tax line,
            // which makes it a tax transaction for the period check.
            Journal jv = os.CreateObject<Journal>();
            jv.DocDate = new DateTime(2026, 1, 15);
            Line(os, jv, cash, 106m, 0m);
            JournalDetail line = Line(os, jv, sales, 0m, 0m);
            // 100 credit plus 6% tax is 106, matching the debit.
            line.TaxCode = tax; line.CreditForeign = 100m;
            var refused = Assert.Throws<ValidationException>(() => os.CommitChanges());
            // The refusal names the return's period, in the short date format.
            Assert.Contains("Create/modify tax transaction in submitted taxable period is not allowed. Taxable period: "
                + new DateTime(2026, 1, 1).ToString("d") + " - " + new DateTime(2026, 1, 31).ToString("d") + ".", refused.Message);
        }

        [Fact]
        public void ATaxedJournalInsideASubmittedTaxReturnCannotBeMovedOutOfIt()
        {
            IObjectSpace os = Start();
            GLAccount cash = Account(os, "300-000"), sales = Account(os, "500-000"), taxAccount = Account(os, "400-100");
            TaxCodes tax = OutputTax(os, taxAccount);
            // Here the taxed journal is saved first, while no return exists, so its creation
            // passes the period check.
            Journal jv = os.CreateObject<Journal>();
            jv.DocDate = new DateTime(2026, 1, 15);
            Line(os, jv, cash, 106m, 0m);
            JournalDetail line = Line(os, jv, sales, 0m, 0m);
            line.TaxCode = tax; line.CreditForeign = 100m;
            os.CommitChanges();
            PelriNo.GST.BO.TaxReturns taxReturn = os.CreateObject<PelriNo.GST.BO.TaxReturns>();
            taxReturn.TaxableStartDate = new DateTime(2026, 1, 1);
            taxReturn.TaxableEndDate = new DateTime(2026, 1, 31);
            taxReturn.Status = PelriNo.GST.BO.TaxReturnStatus.Submitted;
            // Only after the journal is stored is the covering return marked submitted.
            os.CommitChanges();

            // The stored date is in the submitted period, so moving it to an open month is refused too.
            jv.DocDate = new DateTime(2026, 2, 15);
            var refused = Assert.Throws<ValidationException>(() => os.CommitChanges());
            Assert.Contains("Create/modify tax transaction in submitted taxable period is not allowed.", refused.Message);
        }

        /// <summary>
        /// Customer and supplier deposits of 250 each are given the same refunds and forfeits, and
        /// their ledger rows are compared as sorted text lines.
        /// </summary>
        [Fact]
        public void DepositRefundsAndForfeitsPostOnceWithOneDepositAccountLinePerDate()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), deposits = Account(os, "410-000"), income = Account(os, "520-000");
            DateTime day = new DateTime(2026, 1, 5);
            DebtorDeposits customer = os.CreateObject<DebtorDeposits>();
            customer.Debtor = Customer(os, Account(os, "300-100")); customer.DocCode = "DP-0001"; customer.DocDate = day;
            customer.GLAccount = bank; customer.Deposit = deposits; customer.Amount = 250m;
            // Refunds and forfeits are switched on for both deposits.
            customer.UseRefund = customer.UseForfeit = true;
            Creditors creditor = os.CreateObject<Creditors>();
            // The supplier shares the customer's term so no further setup is needed.
            creditor.CompanyName = "First Supplier"; creditor.ControlAccount = Account(os, "400-000"); creditor.Currency = local; creditor.Term = customer.Debtor.Term;
            CreditorDeposits supplier = os.CreateObject<CreditorDeposits>();
            supplier.Creditor = creditor; supplier.DocCode = "SD-0001"; supplier.DocDate = day;
            supplier.GLAccount = bank; supplier.Deposit = deposits; supplier.Amount = 250m;
            supplier.UseRefund = supplier.UseForfeit = true;
            // Two refunds and two forfeits on one day, one refund on the next.
            foreach (var (amount, date) in new[] { (60m, day), (40m, day), (30m, day.AddDays(1)) })
            {
                ARRefund refund = os.CreateObject<ARRefund>();
                refund.PaymentBy = bank; refund.RefundDate = date; refund.RefundAmount = amount;
                customer.Refund.Add(refund);
                APRefund paid = os.CreateObject<APRefund>();
                paid.PaymentBy = bank; paid.RefundDate = date; paid.RefundAmount = amount;
                supplier.Refund.Add(paid);
            }
            // Forfeits of 20 and 50, both dated the first day, go to the income account.
            foreach (decimal amount in new[] { 20m, 50m })
            {
                ARForfeit forfeit = os.CreateObject<ARForfeit>();
                forfeit.PostToAccount = income; forfeit.ForfeitDate = day; forfeit.ForfeitAmount = amount;
                customer.Forfeit.Add(forfeit);
                APForfeit lost = os.CreateObject<APForfeit>();
                lost.PostToAccount = income; lost.ForfeitDate = day; lost.ForfeitAmount = amount;
                supplier.Forfeit.Add(lost);
            }
            os.CommitChanges();

            // Each row becomes "account amount day", where the amount is debit minus credit
            // multiplied by sign. Passing −1 flips a supplier's rows onto the customer's sides so
            // one expected list serves both. Lines are ordered with an ordinal string comparison.
            string[] Ledger(Guid id, int sign) => Postings(os, id).Select(t => t.GLAccount.GLAccountCode + " " + sign * (t.DebitLocal - t.CreditLocal) + " " + t.PostingDate.Day)
                .OrderBy(l => l, StringComparer.Ordinal).ToArray();
            // Receipt: bank +250 and deposit −250 on day 5. Refunds: bank −60 and −40 on day 5 and
            // −30 on day 6. The deposit account gets one line per date, +100 for day 5 and +30 for
            // day 6. Forfeits: income −20 and −50, and a single deposit line of +70.
            var expected = new[] { "310-000 -30 6", "310-000 -40 5", "310-000 -60 5", "310-000 250 5", "410-000 -250 5", "410-000 100 5", "410-000 30 6", "410-000 70 5", "520-000 -20 5", "520-000 -50 5" };
            Assert.Equal(expected, Ledger(customer.Id, 1));
            // A supplier's deposit posts the same lines on the opposite sides.
            Assert.Equal(expected, Ledger(supplier.Id, -1));
        }

        [Fact]
        public void ANewCustomerDepositOpensWithoutItsEditorsChangingIt()
        {
            IObjectSpace os = Start();
            DebtorDeposits deposit = os.CreateObject<DebtorDeposits>();
            var changes = new List<string>();
            // The handler is hooked after the deposit is created, so only changes made while the
            // view opens are recorded, named as type and property.
            os.ObjectChanged += (s, e) => changes.Add(e.Object.GetType().Name + "." + e.PropertyName);
            // Opening the detail view must not set any property, so the list stays empty.
            OpenDetailView(application, os, deposit);
            Assert.Empty(changes);
        }

        [Fact]
        public void AValidPostingPeriodSavedFromItsScreenRefusesAJournalDatedOutsideIt()
        {
            IObjectSpace os = Start();
            GLAccount cash = Account(os, "300-000"), sales = Account(os, "500-000");
            os.CommitChanges();
            // The period is created and saved in its own object space, through the detail view's
            // save action, not by a direct commit.
            IObjectSpace periods = application.CreateObjectSpace();
            ValidPostingPeriods period = periods.CreateObject<ValidPostingPeriods>();
            Window window = OpenDetailView(application, periods, period);
            // Putting the view's control on a shown form builds the editors, so Pick can choose
            // the user through the detail view. The form is disposed once the user is picked.
            using (var form = new System.Windows.Forms.Form())
            {
                form.Controls.Add((System.Windows.Forms.Control)window.View.Control);
                form.Show();
                Pick((DetailView)window.View, "User", PelriNoWinApplication.AdminUserName);
            }
            period.ValidDateFrom = new DateTime(2026, 1, 1);
            period.ValidDateTo = new DateTime(2026, 12, 31);
            // The save action commits the periods object space, storing 2026 as the valid range
            // for the admin user.
            window.GetController<DevExpress.ExpressApp.SystemModule.ModificationsController>().SaveAction.DoExecute();

            // A saved AP payment's view that another test left open keeps its skip of the posting-period
            // rule hooked to the shared rule set; this program run starts without it.
            typeof(RuleSet).GetField(nameof(RuleSet.CustomNeedToValidateRule), BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Journal jv = os.CreateObject<Journal>();
            // The last day of 2025 is outside the saved 2026 range, so the journal is refused.
            jv.DocDate = new DateTime(2025, 12, 31);
            Line(os, jv, cash, 100m, 0m);
            Line(os, jv, sales, 0m, 100m);
            var refused = Assert.Throws<ValidationException>(() => os.CommitChanges());
            Assert.Contains("is not in valid posting period", refused.Message);
            // Moving the same journal inside the range lets the commit go through without
            // recreating it.
            jv.DocDate = new DateTime(2026, 1, 15);
            os.CommitChanges();
        }

        [Fact]
        public void AnAccountUsedByACurrencyLinkIsInUse()
        {
            IObjectSpace os = Start();
            // The gain account linked in Start counts as in use and returns the forex message.
            Assert.True(GLAccount.IsGLAccountInUse(local.ForexGainAccount, out string message));
            Assert.Equal("This account is being used as Foreign Gain/Loss account.", message);
            // A new account linked to nothing is reported as not in use.
            Assert.False(GLAccount.IsGLAccountInUse(Account(os, "100-000"), out message));
        }

        [Fact]
        public void AJournalLineKnockingOffInvoicesWithoutServiceTaxCarriesNoServiceTax()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100"), debtors = Account(os, "300-100");
            TaxCodes service = OutputTax(os, Account(os, "400-100"));
            // The service tax code is created inactive, and it is active only for the second half
            // of the test.
            service.TaxCode = "SV6"; service.TaxDescription = PelriNo.Common.TaxDescription.SVTD; service.IsActive = false;
            Invoices invoice = Invoice(os, Customer(os, debtors), sales, 100m);
            os.CommitChanges();
            Journal jv = os.CreateObject<Journal>();
            Line(os, jv, bank, 100m, 0m);
            JournalDetail line = Line(os, jv, debtors, 0m, 100m);
            os.CommitChanges();
            // The match links the journal's credit line, as PaymentId, to the invoice, as
            // PayForId, for the full 100.
            ARMatchedData match = os.CreateObject<ARMatchedData>();
            match.PaymentId = line.Id; match.PayForId = invoice.Id; match.Payment = 100m;
            os.CommitChanges();

            // With no active service tax code the line carries no service tax.
            line.SetServiceTaxData();
            Assert.Null(line.ServiceTaxCode);
            // Service tax left from an earlier rebuild goes when no payment now carries any.
            service.IsActive = true;
            os.CommitChanges();
            // A stale code and amount are planted by hand to check that the rebuild clears them.
            line.ServiceTaxCode = service; line.ServiceTaxAmount = 100m;
            line.SetServiceTaxData();
            Assert.Null(line.ServiceTaxCode);
            // The rebuild resets both the code and the amount.
            Assert.Equal(0m, line.ServiceTaxAmount);
        }

        [Fact]
        public void AJournalLineKnockingOffServiceTaxInvoicesMatchesNoMoreThanItsOpenTax()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100"), debtors = Account(os, "300-100");
            TaxCodes service = OutputTax(os, Account(os, "400-100"));
            service.TaxCode = "SV6"; service.TaxDescription = PelriNo.Common.TaxDescription.SVTD;
            Debtors debtor = Customer(os, debtors);
            Invoices first = Invoice(os, debtor, sales, 10.01m), second = Invoice(os, debtor, sales, 10.01m);
            // Each 10.01 invoice line is given the service code at 0.06.
            foreach (Invoices invoice in new[] { first, second }) { invoice.Details[0].TaxCode = service; invoice.Details[0].TaxRate = 0.06m; }
            Journal jv = os.CreateObject<Journal>();
            // The second invoice's tax date is set three days after the journal's, so it is the
            // later of the two dates.
            second.TaxDate = jv.TaxDate.AddDays(3);
            Line(os, jv, bank, 20.02m, 0m);
            JournalDetail line = Line(os, jv, debtors, 0m, 20.02m);
            os.CommitChanges();
            foreach (Invoices invoice in new[] { first, second })
            {
                ARMatchedData match = os.CreateObject<ARMatchedData>();
                // Each invoice is matched for its full 10.01 against the same credit line, 20.02
                // in all.
                match.PaymentId = line.Id; match.PayForId = invoice.Id; match.Payment = 10.01m;
            }
            os.CommitChanges();

            // Each invoice's 0.57 is capped at what is left of the line's open tax, 20.02 * 0.06 / 1.06 = 1.13,
            // and the service tax is dated on the later invoice.
            line.SetServiceTaxData();
            // The rebuild is committed so the SSTMatched rows it writes can be read back.
            os.CommitChanges();
            // Each payment holds 10.01 × 0.06 / 1.06 ≈ 0.57 of tax; two would be 1.14, one cent
            // over the 1.13 cap, so the second match gets 0.56 and they sum to 1.13.
            Assert.Equal(1.13m, os.GetObjects<SSTMatched>().Where(m => m.JournalDetail == line).Sum(m => m.MatchTax));
            // ServiceTaxAmount equals the 20.02 credit of the line, not the 1.13 of tax.
            Assert.Equal(20.02m, line.ServiceTaxAmount);
            // The service posting date follows the later tax date of the matched invoices.
            Assert.Equal(second.TaxDate, line.ServicePostingDate);
        }

        [Fact]
        public void AClearedJournalWithNewMatchesKeepsItsBankReconOnlyWhileTheStoredJournalIsUnchanged()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), debtors = Account(os, "300-100");
            // Marking the bank account with the BAC type makes the journal create a
            // BankReconciliation row, which the UnitOfWork below finds by DocumentId.
            bank.SACode = PelriNo.Common.SAType.BAC;
            Journal jv = os.CreateObject<Journal>();
            jv.Description = "Bank transfer";
            Line(os, jv, bank, 100m, 0m);
            JournalDetail line = Line(os, jv, debtors, 0m, 100m);
            line.Description = "Customer payment";
            os.CommitChanges();
            using (UnitOfWork uow = new UnitOfWork(((XPObjectSpace)os).Session.DataLayer))
            {
                // The clear date is written through a separate UnitOfWork so the journal's own
                // object space does not see the change as its own edit.
                uow.FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", jv.Id)).ClearDate = jv.DocDate;
                uow.CommitChanges();
            }

            IObjectSpace edit = application.CreateObjectSpace();
            JournalDetail saved = edit.GetObjectByKey<JournalDetail>(line.Id);
            // Both kinds of match are created in the edit space, but neither is linked to
            // anything.
            edit.CreateObject<ARMatchedData>();
            edit.CreateObject<APMatchedData>();
            // With new matches pending and the stored journal unchanged, the line reports that its
            // bank reconciliation needs updating.
            Assert.True(((PelriNo.Interfaces.ISupportBankRecon)saved).UpdateBankReconNeeded);
            // The journal's description is changed from "Bank transfer" to the line's "Customer
            // payment", which makes the stored journal differ.
            saved.Journal.Description = saved.Description;
            // Once the journal itself is edited, the line no longer reports that its bank
            // reconciliation needs updating.
            Assert.False(((PelriNo.Interfaces.ISupportBankRecon)saved).UpdateBankReconNeeded);
        }

        [Fact]
        public void ClearedReceiptsMatchedInOneSaveAllKeepTheirClearDates()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), sales = Account(os, "500-100");
            bank.SACode = PelriNo.Common.SAType.BAC;
            Debtors debtor = Customer(os, Account(os, "300-100"));
            os.CommitChanges();
            var receipts = new List<ARReceipt>();
            for (int i = 0; i < 2; i++)
            {
                // Each loop saves one 100 invoice and one 100 receipt, so both receipts are posted
                // to the bank before any match exists.
                Invoice(os, debtor, sales, 100m);
                ARReceipt receipt = os.CreateObject<ARReceipt>();
                receipt.Debtor = debtor; receipt.GLAccount = bank; receipt.Amount = 100m;
                receipts.Add(receipt);
                os.CommitChanges();
            }
            using (UnitOfWork uow = new UnitOfWork(((XPObjectSpace)os).Session.DataLayer))
            {
                foreach (ARReceipt receipt in receipts)
                    uow.FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", receipt.Id)).ClearDate = receipt.DocDate.Date;
                uow.CommitChanges();
            }

            IObjectSpace edit = application.CreateObjectSpace();
            foreach (ARReceipt receipt in receipts)
                edit.GetObjectByKey<ARReceipt>(receipt.Id).ARMatch.AutoMatch();
            edit.CommitChanges();
            IObjectSpace check = application.CreateObjectSpace();
            foreach (ARReceipt receipt in receipts)
                Assert.Equal(receipt.DocDate.Date, check.FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", receipt.Id)).ClearDate);
            // The save empties the queue, so a later change to a cleared receipt's amount is refused.
            IObjectSpace later = application.CreateObjectSpace();
            later.GetObjectByKey<ARReceipt>(receipts[0].Id).Amount = 90m;
            // A cleared receipt's amount change from 100 to 90 is refused with a
            // UserFriendlyException.
            Assert.Throws<UserFriendlyException>(() => later.CommitChanges());
        }

        [Fact]
        public void AClearedJournalEditedWithTheAllowModifyOptionKeepsItsClearDate()
        {
            IObjectSpace os = Start();
            GLAccount bank = Account(os, "310-000"), debtors = Account(os, "300-100");
            bank.SACode = PelriNo.Common.SAType.BAC;
            // The option is stored through the session before the journal is created, so the later
            // edit is allowed.
            SystemData.SetSystemData(((XPObjectSpace)os).Session, "AllowModifyAfterBankRecon", true);
            Journal jv = os.CreateObject<Journal>();
            Line(os, jv, bank, 100m, 0m);
            JournalDetail line = Line(os, jv, debtors, 0m, 100m);
            os.CommitChanges();
            using (UnitOfWork uow = new UnitOfWork(((XPObjectSpace)os).Session.DataLayer))
            {
                uow.FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", jv.Id)).ClearDate = jv.DocDate.Date;
                uow.CommitChanges();
            }

            IObjectSpace edit = application.CreateObjectSpace();
            JournalDetail saved = edit.GetObjectByKey<JournalDetail>(line.Id);
            // The line and its journal get the same new description in one assignment.
            saved.Description = saved.Journal.Description = "Customer payment";
            edit.CommitChanges();
            // After the allowed edit, the reconciliation row read back through a fresh object
            // space still has its original clear date.
            Assert.Equal(jv.DocDate.Date, application.CreateObjectSpace().FindObject<BankReconciliation>(new DevExpress.Data.Filtering.BinaryOperator("DocumentId", jv.Id)).ClearDate);
        }
    }
}
