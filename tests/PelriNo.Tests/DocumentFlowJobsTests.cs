/*
 * Runs the program's document flows end to end against an XAF application: each test builds shared
 * master data, creates documents in one object space, commits, and then checks quantities,
 * document codes, validation messages, and posted ledger or stock lines. Documents move along a
 * chain through Transfer, which hands the XPO session behind the object space to
 * TransferHelper.TransferDoc. Ledger and Posted read back through a fresh object space, so they
 * see only what has been committed. Every test calls MasterData first, because it sets the
 * application, the object space and the fields that Account and the tests use.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using PelriNo.BO.AdvanceCurrency;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Posting;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.BO.Stock;
using PelriNo.Common;
using PelriNo.Helpers;
using PelriNo.Interfaces;
using PelriNo.Win;
using Xunit;

namespace PelriNo.Tests
{
    public class DocumentFlowJobsTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so these fields start null in
        /// every test until MasterData fills them.
        /// </summary>
        PelriNoWinApplication application;
        /// <summary>
        /// Account, MasterData and every test create their objects in this one object space, and
        /// nothing reaches the store until a test calls CommitChanges.
        /// </summary>
        IObjectSpace os;
        Debtors debtor;
        Stocks stock;
        Terms term;

        /// <summary>
        /// MasterData sets this to the local currency, and Account stamps it on every GL account it
        /// creates unless a test later changes that account's Currency, as the revaluation test
        /// does for its bank account.
        /// </summary>
        Currencies currency;

        /// <summary>
        /// Builds an unsaved GL account whose type is found by AccountCode equal to the text of
        /// nameof(AccType.BCA). It needs os and currency to be set already. Each call creates a new
        /// object, so calling it twice with one code gives two accounts.
        /// </summary>
        GLAccount Account(string code)
        {
            GLAccount account = os.CreateObject<GLAccount>();
            account.GLAccountCode = code;
            account.Description = "Account " + code;
            account.AccountType = os.FindObject<AccountType>(new BinaryOperator("AccountCode", nameof(AccType.BCA)));
            account.Currency = currency;
            return account;
        }

        /// <summary>
        /// The order matters: currency is read before the first Account call so the control and
        /// preset accounts carry it. Everything is saved in one CommitChanges at the end, so a test
        /// starts with a committed debtor, term, preset and stock.
        /// </summary>
        void MasterData()
        {
            application = Program.CreateApplication();
            os = application.CreateObjectSpace();
            currency = Currencies.GetLocalCurrency(os);
            term = os.CreateObject<Terms>();
            term.Term = "C.O.D.";
            term.Description = "Cash";
            debtor = os.CreateObject<Debtors>();
            debtor.CompanyName = "Customer A";
            debtor.ControlAccount = Account("3000-0000");
            debtor.Currency = currency;
            debtor.Term = term;
            StockAccountPresets preset = os.CreateObject<StockAccountPresets>();
            preset.PresetCode = "DEF";
            preset.Description = "Default";
            // The chained assignment makes three preset fields point at one account object. The
            // deletion test relies on this account being referenced by the preset.
            preset.SalesAccount = preset.SalesReturnAccount = preset.CashSalesAccount = Account("5000-0000");
            preset.PurchaseAccount = preset.PurchaseReturnAccount = Account("6000-0000");
            stock = os.CreateObject<Stocks>();
            stock.StockCode = "A1";
            stock.Description = stock.StockName = "Item A1";
            stock.StockAccountPreset = preset;
            stock.UOMCode = "PCS";
            os.CommitChanges();
        }

        /// <summary>
        /// The cast to XPObjectSpace is only to reach the Session, so this works only with an XPO
        /// object space. The target document is returned so that callers can go straight on to its
        /// detail collection.
        /// </summary>
        static T Transfer<T>(IObjectSpace os, T to, IXPSimpleObject from) where T : ISupportInventoryTransferByDoc
        {
            TransferHelper.TransferDoc(((XPObjectSpace)os).Session, to, from);
            return to;
        }

        [Fact]
        public void SalesFlowTransfersQuantitiesRefusesMoreThanOutstandingAndMakesTheARInvoice()
        {
            // Worked numbers: a quotation line of 10 at 5 is ordered in full. The delivery takes
            // 4, so the invoice may take at most 4, and the AR invoice totals 4 × 5 = 20.
            MasterData();
            Quotations quotation = os.CreateObject<Quotations>();
            quotation.Debtor = debtor;
            quotation.Term = term;
            QuotationDetails line = os.CreateObject<QuotationDetails>();
            quotation.QuotationDetailsCollection.Add(line);
            line.Stock = stock;
            line.Qty = 10;
            line.UnitPrice = 5;
            os.CommitChanges();

            SalesOrders order = os.CreateObject<SalesOrders>();
            order.Debtor = debtor;
            order.Term = term;
            Transfer(os, order, quotation);
            os.CommitChanges();
            Assert.Equal(10, order.SalesOrderDetailsCollection.Single().Qty);
            // After the first transfer the source line's Transferred equals the quantity copied
            // into the order, here all 10.
            Assert.Equal(10, line.Transferred);

            DeliveryOrders delivery = os.CreateObject<DeliveryOrders>();
            delivery.Debtor = debtor;
            delivery.Term = term;
            // The copied quantity of 10 is cut to 4 before the commit. The order line's
            // Transferred then shows 4, following the quantity that was actually saved rather than
            // the quantity first copied.
            Transfer(os, delivery, order).DeliveryOrderDetailsCollection.Single().Qty = 4;
            os.CommitChanges();
            Assert.Equal(4, order.SalesOrderDetailsCollection.Single().Transferred);

            SalesInvoices invoice = os.CreateObject<SalesInvoices>();
            invoice.Debtor = debtor;
            invoice.Term = term;
            SalesInvoiceDetails invoiceLine = Transfer(os, invoice, delivery).SalesInvoiceDetailsCollection.Single();
            // The transfer copies the delivery line's empty posting account, so the user picks it.
            invoiceLine.GLAccount = stock.StockAccountPreset.SalesAccount;
            invoiceLine.Qty = 5;
            // 5 is more than the 4 delivered, so the commit fails validation. The objects stay
            // changed in the object space, so the test can lower Qty and commit again.
            var refused = Assert.Throws<ValidationException>(() => os.CommitChanges());
            Assert.Contains("Transfer quantity must not be greater than outstanding quantity.", refused.Message);
            invoiceLine.Qty = 4;
            os.CommitChanges();

            Assert.Equal(4, delivery.DeliveryOrderDetailsCollection.Single().Transferred);
            // A fresh object space finds the AR invoice under the sales invoice's Id, which shows
            // that both records share one key.
            Invoices arInvoice = application.CreateObjectSpace().GetObjectByKey<Invoices>(invoice.Id);
            Assert.Equal(invoice.SalesInvoiceCode, arInvoice.DocCode);
            Assert.Equal(20m, arInvoice.NetTotalAmount);
        }

        [Fact]
        public void ASecondDeliveryGetsOnlyTheRemainingQuantityInTheLineUnit()
        {
            MasterData();
            UOMs box = os.CreateObject<UOMs>();
            box.UOMCode = "BOX";
            box.Rate = 12;
            stock.UOMsCollection.Add(box);
            SalesOrders order = os.CreateObject<SalesOrders>();
            order.Debtor = debtor;
            order.Term = term;
            SalesOrderDetails line = os.CreateObject<SalesOrderDetails>();
            order.SalesOrderDetailsCollection.Add(line);
            // Two boxes at a rate of 12 come to 24 base units on the order line.
            line.Stock = stock; line.UOM = box; line.Qty = 2; line.UnitPrice = 60;
            os.CommitChanges();

            DeliveryOrders first = os.CreateObject<DeliveryOrders>();
            first.Debtor = debtor;
            first.Term = term;
            Transfer(os, first, order).DeliveryOrderDetailsCollection.Single().Qty = 1;
            os.CommitChanges();
            // One box delivered is recorded as 12 Transferred, so Transferred counts base units
            // and not boxes.
            Assert.Equal(12, line.Transferred);

            DeliveryOrders second = os.CreateObject<DeliveryOrders>();
            second.Debtor = debtor;
            second.Term = term;
            // The remaining 24 − 12 = 12 base units are offered back in the line's own unit as 1
            // box, not as 12 pieces.
            DeliveryOrderDetails rest = Transfer(os, second, order).DeliveryOrderDetailsCollection.Single();
            Assert.Equal(box, rest.UOM);
            Assert.Equal(1, rest.Qty);
        }

        [Fact]
        public void EditingOnlyTheNotesOfASavedSalesOrderSavesThem()
        {
            MasterData();
            SalesOrders order = os.CreateObject<SalesOrders>();
            order.Debtor = debtor;
            order.Term = term;
            os.CommitChanges();

            // A second object space loads the saved order, so only Notes is changed on that copy.
            // A third object space then reads the stored value.
            IObjectSpace editing = application.CreateObjectSpace();
            editing.GetObjectByKey<SalesOrders>(order.Id).Notes = "Deliver after 5 pm";
            editing.CommitChanges();

            Assert.Equal("Deliver after 5 pm", application.CreateObjectSpace().GetObjectByKey<SalesOrders>(order.Id).Notes);
        }

        [Fact]
        public void ADeclaredDeliveryPostsTheTaxOfItsUninvoicedShareAndALaterInvoiceTakesBackItsShare()
        {
            MasterData();
            GLAccount taxAccount = Account("4000-0100"), notClaimed = Account("4000-0200");
            // This is built directly on the session rather than through os.CreateObject. It names
            // the account, notClaimed, that takes delivery-order tax.
            new PelriNo.BO.GST.GSTPresetAccount(((XPObjectSpace)os).Session, PelriNo.BO.GST.GSTPresetAccountType.GSTFromDO) { GLAccount = notClaimed };
            PelriNo.BO.GST.TaxCodes tax = os.CreateObject<PelriNo.BO.GST.TaxCodes>();
            tax.TaxCode = "SR"; tax.Description = "Standard-rated";
            // TaxRate is a fraction, so 0.06 is 6%.
            tax.TaxType = os.GetObjectByKey<PelriNo.BO.GST.TaxTypes>(PelriNo.BO.GST.TaxTypes.StandardRatedKey); tax.TaxRate = 0.06m; tax.IsOutputTax = true; tax.GLAccount = taxAccount;
            DeliveryOrders delivery = os.CreateObject<DeliveryOrders>();
            delivery.Debtor = debtor;
            delivery.Term = term;
            DeliveryOrderDetails line = os.CreateObject<DeliveryOrderDetails>();
            delivery.DeliveryOrderDetailsCollection.Add(line);
            line.Stock = stock; line.Qty = 10; line.UnitPrice = 10; line.TaxCode = tax; line.TaxRate = tax.TaxRate;
            os.CommitChanges();
            // 10 × 10 × 0.06 = 6.00 of tax on the delivery line.
            Assert.Equal(6m, line.TaxAmount);

            SalesInvoices first = os.CreateObject<SalesInvoices>();
            first.Debtor = debtor;
            first.Term = term;
            SalesInvoiceDetails invoiced = Transfer(os, first, delivery).SalesInvoiceDetailsCollection.Single();
            invoiced.GLAccount = stock.StockAccountPreset.SalesAccount;
            invoiced.Qty = 4;
            os.CommitChanges();

            // Declared with 4 of 10 invoiced, the delivery holds the tax of the other 6.
            delivery.IsTaxDeclared = true;
            os.CommitChanges();
            // 6 × 6/10 = 3.6. Ledger values are local debit minus credit, then foreign debit minus
            // credit, so the tax account is credited 3.6 and the not-claimed account is debited
            // 3.6.
            Assert.Equal(new[] { "4000-0100 -3.6 -3.6 MYR", "4000-0200 3.6 3.6 MYR" }, Ledger(delivery.Id));

            // An invoice of 3 more takes back 3 tenths of the delivery's tax.
            SalesInvoices second = os.CreateObject<SalesInvoices>();
            second.Debtor = debtor;
            second.Term = term;
            SalesInvoiceDetails rest = Transfer(os, second, delivery).SalesInvoiceDetailsCollection.Single();
            rest.GLAccount = stock.StockAccountPreset.SalesAccount;
            rest.Qty = 3;
            // The second invoice takes 3 of the 6 still outstanding.
            os.CommitChanges();
            // 6 × 3/10 = 1.8 is credited back from the not-claimed account. Contains is used
            // because the invoice posts other lines as well.
            Assert.Contains("4000-0200 -1.8 -1.8 MYR", Ledger(second.Id));
        }

        [Fact]
        public void PurchaseFlowTransfersOrderToGoodsReceivedToInvoiceThatBecomesABill()
        {
            MasterData();
            Creditors creditor = os.CreateObject<Creditors>();
            creditor.CompanyName = "Supplier B";
            creditor.ControlAccount = Account("4000-0000");
            creditor.Currency = currency;
            creditor.Term = term;
            PurchaseOrders order = os.CreateObject<PurchaseOrders>();
            order.Creditor = creditor;
            order.Term = term;
            PurchaseOrderDetails line = os.CreateObject<PurchaseOrderDetails>();
            order.PurchaseOrderDetailsCollection.Add(line);
            line.Stock = stock;
            line.Qty = 6;
            line.UnitPrice = 3;
            os.CommitChanges();
            GoodsReceivedNotes grn = os.CreateObject<GoodsReceivedNotes>();
            grn.Creditor = creditor;
            grn.Term = term;
            // The test sets the purchase account on the received line by hand before saving it.
            Transfer(os, grn, order).GoodsReceivedNoteDetailsCollection.Single().GLAccount = stock.StockAccountPreset.PurchaseAccount;
            os.CommitChanges();
            Assert.Equal(6, grn.GoodsReceivedNoteDetailsCollection.Single().Qty);
            Assert.Equal(6, line.Transferred);
            PurchaseInvoices pi = os.CreateObject<PurchaseInvoices>();
            pi.Creditor = creditor;
            pi.Term = term;
            Transfer(os, pi, grn).PurchaseInvoiceDetailsCollection.Single().GLAccount = stock.StockAccountPreset.PurchaseAccount;
            os.CommitChanges();
            // The bill is looked up by the purchase invoice's Id in a fresh object space. Its net
            // total is 6 × 3 = 18.
            var bill = application.CreateObjectSpace().GetObjectByKey<PelriNo.BO.AP.Bills>(pi.Id);
            Assert.Equal(6, grn.GoodsReceivedNoteDetailsCollection.Single().Transferred);
            Assert.Equal(pi.PurchaseInvoiceCode, bill.DocCode);
            Assert.Equal(18m, bill.NetTotalAmount);
        }

        /// <summary>
        /// Builds an unsaved assembly order for one base unit of stock A1 with a single part line
        /// of two base units of the same stock. Callers commit it, and the code tests read the code
        /// given at that commit.
        /// </summary>
        StockAssemblyOrder NewAssemblyOrder()
        {
            StockAssemblyOrder order = os.CreateObject<StockAssemblyOrder>();
            order.Stock = stock;
            order.UOM = stock.BaseUOM;
            order.Qty = 1;
            StockAssemblyOrderDetail line = os.CreateObject<StockAssemblyOrderDetail>();
            order.StockAssemblyOrderDetails.Add(line);
            line.Stock = stock;
            line.UOM = stock.BaseUOM;
            line.Qty = 2;
            return order;
        }

        [Fact]
        public void ChangingTheAssembledStockDropsTheOldStocksUnitFromTheCost()
        {
            MasterData();
            UOMs box = os.CreateObject<UOMs>();
            box.UOMCode = "BOX";
            box.Rate = 12;
            stock.UOMsCollection.Add(box);
            Stocks kit = os.CreateObject<Stocks>();
            kit.StockCode = "K1";
            kit.Description = kit.StockName = "Kit K1";
            kit.StockAccountPreset = stock.StockAccountPreset;
            kit.UOMCode = "PCS";
            os.CommitChanges();
            StockBOM bom = os.CreateObject<StockBOM>();
            bom.Stock = kit;
            bom.BOMCode = "STD";
            bom.IsDefault = true;
            bom.AssemblyCost = 2.5m;
            StockBOMDetail part = os.CreateObject<StockBOMDetail>();
            bom.BOMDetails.Add(part);
            part.Stock = stock;
            part.UOM = stock.BaseUOM;
            part.Qty = 1;
            os.CommitChanges();

            StockAssemblyOrder order = os.CreateObject<StockAssemblyOrder>();
            order.Stock = stock;
            // The box unit belongs to stock A1. It is set first so that the stock change below has
            // a unit to drop.
            order.UOM = box;
            order.Qty = 1;
            order.Stock = kit;
            // The kit has no box unit, so changing Stock clears UOM instead of keeping a unit of
            // the old stock.
            Assert.Null(order.UOM);
            order.UOM = kit.BaseUOM;
            Assert.Same(bom, order.BOM);
            // With the kit's base unit picked, the default BOM is selected, and the cost asserted
            // is exactly its assembly cost of 2.5.
            Assert.Equal(2.5m, order.Cost);
        }

        [Fact]
        public void AnOrderLineWithoutAUnitTakesACancelledQuantity()
        {
            MasterData();
            Creditors creditor = os.CreateObject<Creditors>();
            creditor.CompanyName = "Supplier B";
            creditor.ControlAccount = Account("4000-0000");
            creditor.Currency = currency;
            creditor.Term = term;
            PurchaseOrders order = os.CreateObject<PurchaseOrders>();
            order.Creditor = creditor;
            order.Term = term;
            PurchaseOrderDetails line = os.CreateObject<PurchaseOrderDetails>();
            order.PurchaseOrderDetailsCollection.Add(line);
            // The line has a description but no Stock and no UOM. The test checks that
            // CancelledQty is still kept through a commit.
            line.Description = "Freight";
            line.Qty = 6;
            line.UnitPrice = 3;
            os.CommitChanges();

            line.CancelledQty = 2;
            os.CommitChanges();
            Assert.Equal(2, line.CancelledQty);
        }

        [Fact]
        public void TwoNewDocumentsGetConsecutiveCodesFromTheirTransactionCodeFormat()
        {
            MasterData();
            TransactionCodes code = os.CreateObject<TransactionCodes>();
            // An unlicensed installation offers only the assembly order's code type.
            Assert.Equal(new[] { TableType.StockAssemblyOrder }, code.CodeTypeLookupSource);
            code.CodeType = TableType.StockAssemblyOrder;
            code.Name = "Assembly orders";
            // {n4} is the running number padded to four places with SuffixFillChar. NextNumber 1
            // then gives AO-0001 followed by AO-0002.
            code.Format = "AO-{n4}";
            code.SuffixFillChar = "0";
            code.NextNumber = 1;
            code.IsDefault = true;
            os.CommitChanges();

            StockAssemblyOrder first = NewAssemblyOrder();
            os.CommitChanges();
            StockAssemblyOrder second = NewAssemblyOrder();
            os.CommitChanges();

            Assert.Equal("AO-0001", first.AssemblyOrderCode);
            Assert.Equal("AO-0002", second.AssemblyOrderCode);
        }

        [Fact]
        public void AMonthlyCodeStartsAgainInANewMonth()
        {
            MasterData();
            TransactionCodes code = os.CreateObject<TransactionCodes>();
            code.CodeType = TableType.StockAssemblyOrder;
            code.Name = "Assembly orders";
            // {yy} and {mm} come from the order date. With ResetMonthly set, the three-digit
            // number starts again at 001 when the month changes.
            code.Format = "AO{yy}{mm}-{n3}";
            code.SuffixFillChar = "0";
            code.NextNumber = 1;
            code.ResetMonthly = PelriNo.Sys.Common.ResetRunningNumber.Monthly;
            code.IsDefault = true;
            os.CommitChanges();

            // Each order's date is set after creation but before its commit. The expected codes
            // therefore show that the code is taken at commit time from AssemblyOrderDate. ToArray
            // forces the orders to be created and committed in sequence.
            string[] codes = new[] { new DateTime(2026, 1, 5), new DateTime(2026, 1, 20), new DateTime(2026, 2, 1) }.Select(date =>
            {
                StockAssemblyOrder order = NewAssemblyOrder();
                order.AssemblyOrderDate = date;
                os.CommitChanges();
                return order.AssemblyOrderCode;
            }).ToArray();

            Assert.Equal(new[] { "AO2601-001", "AO2601-002", "AO2602-001" }, codes);
        }

        [Fact]
        public void StockDocumentsWriteStockTransactionsInBaseUnitsAndAStockTakePostsItsDifference()
        {
            MasterData();
            UOMs box = os.CreateObject<UOMs>();
            box.UOMCode = "BOX";
            box.Rate = 12;
            stock.UOMsCollection.Add(box);
            StockLocations main = os.CreateObject<StockLocations>();
            main.LocationCode = "MAIN";
            StockLocations shop = os.CreateObject<StockLocations>();
            shop.LocationCode = "SHOP";
            os.CommitChanges();

            StockIns stockIn = os.CreateObject<StockIns>();
            stockIn.StockLocation = main;
            StockInDetails inLine = os.CreateObject<StockInDetails>();
            stockIn.StockInDetailsCollection.Add(inLine);
            inLine.Stock = stock; inLine.UOM = box; inLine.Qty = 2; inLine.UnitPrice = 24; inLine.StockLocation = main;
            os.CommitChanges();
            // Posted prints the location, Qty in base units and UOMQty in the line's unit. Two
            // boxes come to 24 base units.
            Assert.Equal(new[] { "MAIN 24 2" }, Posted(stockIn.Id));

            StockOuts stockOut = os.CreateObject<StockOuts>();
            stockOut.StockLocation = main;
            StockOutDetails outLine = os.CreateObject<StockOutDetails>();
            stockOut.StockOutDetailsCollection.Add(outLine);
            outLine.Stock = stock; outLine.UOM = stock.BaseUOM; outLine.Qty = 5; outLine.StockLocation = main;
            os.CommitChanges();
            Assert.Equal(new[] { "MAIN -5 -5" }, Posted(stockOut.Id));

            StockAdjustments adjustment = os.CreateObject<StockAdjustments>();
            adjustment.StockLocation = main;
            StockAdjustmentDetails adjLine = os.CreateObject<StockAdjustmentDetails>();
            adjustment.StockAdjustmentDetailsCollection.Add(adjLine);
            adjLine.Stock = stock; adjLine.UOM = box; adjLine.Qty = -1; adjLine.StockLocation = main;
            os.CommitChanges();
            // A quantity of −1 box is written as −12 base units.
            Assert.Equal(new[] { "MAIN -12 -1" }, Posted(adjustment.Id));

            StockTransfers transfer = os.CreateObject<StockTransfers>();
            transfer.StockLocation = main;
            transfer.ToStockLocation = shop;
            StockTransferDetails trLine = os.CreateObject<StockTransferDetails>();
            transfer.StockTransferDetailsCollection.Add(trLine);
            // This line sets no location of its own. The posting goes out of the document's
            // StockLocation and into ToStockLocation, as the two expected lines show.
            trLine.Stock = stock; trLine.UOM = stock.BaseUOM; trLine.Qty = 3;
            os.CommitChanges();
            Assert.Equal(new[] { "MAIN -3 -3", "SHOP 3 3" }, Posted(transfer.Id));

            StockTake count = os.CreateObject<StockTake>();
            count.StockLocation = main;
            StockTakeDetails countLine = os.CreateObject<StockTakeDetails>();
            count.StockTakeDetailsCollection.Add(countLine);
            countLine.Location = main; countLine.Stock = stock; countLine.UOM = stock.BaseUOM; countLine.Qty = 2;
            os.CommitChanges();
            // The balance at MAIN is 24 − 5 − 12 − 3 = 4. A count of 2 gives a variance of 2 − 4 =
            // −2.
            Assert.Equal(4, countLine.CurrentBalance);
            Assert.Equal(-2, countLine.Variance);

            StockTakeAdjustment take = os.CreateObject<StockTakeAdjustment>();
            take.StockLocation = main;
            StockTakeAdjustmentDetails takeLine = os.CreateObject<StockTakeAdjustmentDetails>();
            take.StockTakeAdjustmentDetailsCollection.Add(takeLine);
            takeLine.Stock = stock; takeLine.UOM = stock.BaseUOM;
            takeLine.StockTakeQty = countLine.Qty;
            // The link ties this adjustment line to the saved count. The adjustment then posts the
            // count's −2 at MAIN.
            StockTakeLinks link = os.CreateObject<StockTakeLinks>();
            link.MatchedStockTake = count;
            takeLine.StockTakeLinksCollection.Add(link);
            os.CommitChanges();
            Assert.Equal(new[] { "MAIN -2 -2" }, Posted(take.Id));
        }

        /// <summary>
        /// Reads committed stock transactions for one document Guid. The format "0.##" drops
        /// trailing zeros so that 24.00 prints as 24, and sorting makes the comparison independent
        /// of the order in which rows are stored.
        /// </summary>
        string[] Posted(Guid document) => application.CreateObjectSpace().GetObjects<StockTransactions>(CriteriaOperator.Parse("Document = ?", document))
            .Select(t => t.Location.LocationCode + " " + t.Qty.ToString("0.##") + " " + t.UOMQty.ToString("0.##")).OrderBy(t => t).ToArray();

        [Fact]
        public void APostingDateOutsideTheValidPeriodAndDeletingAnAccountInUseAreRefused()
        {
            MasterData();
            // The maintenance module seeds the first-level period; the user gives it its dates.
            ValidPostingPeriods period = os.FindObject<ValidPostingPeriods>(new DevExpress.Data.Filtering.BinaryOperator("IsFirstLevel", true));
            period.ValidDateFrom = new DateTime(2026, 1, 1);
            period.ValidDateTo = new DateTime(2026, 12, 31);
            os.CommitChanges();

            StockIns stockIn = os.CreateObject<StockIns>();
            stockIn.StockInDate = new DateTime(2025, 12, 31);
            StockInDetails line = os.CreateObject<StockInDetails>();
            stockIn.StockInDetailsCollection.Add(line);
            line.Stock = stock; line.UOM = stock.BaseUOM; line.Qty = 2;
            // The first StockInDate falls before ValidDateFrom, so the commit fails with the
            // period message. A date inside the range is then accepted.
            var refused = Assert.Throws<ValidationException>(() => os.CommitChanges());
            Assert.Contains("The \"StockInDate\" is not in valid posting period.", refused.Message);
            stockIn.StockInDate = new DateTime(2026, 1, 2);
            os.CommitChanges();

            os.Delete(stock.StockAccountPreset.SalesAccount);
            refused = Assert.Throws<ValidationException>(() => os.CommitChanges());
            Assert.Contains("\"5000-0000\" is being used in \"Stock Account Preset\"", refused.Message);
            // Rollback drops the pending delete, which would otherwise be retried by the next
            // commit. The in-use check is then called directly with a ref message.
            os.Rollback();
            string message = null;
            Assert.True(PelriNo.GL.BusinessObjects.ChartOfAccountObjects.IsGLAccountInUse(debtor.ControlAccount.Id, ref message));
            Assert.Equal("This account is being used as a debtor control account.", message);
        }

        [Fact]
        public void ACustomerDepositsRefundAndForfeitCannotExceedItsAmount()
        {
            MasterData();
            DebtorDeposits deposit = os.CreateObject<DebtorDeposits>();
            deposit.Debtor = debtor;
            deposit.DocCode = "DP-0001";
            deposit.GLAccount = Account("3100-0000");
            deposit.Deposit = Account("4100-0000");
            deposit.Amount = 100;
            os.CommitChanges();

            deposit.UseRefund = deposit.UseForfeit = true;
            ARRefund refund = os.CreateObject<ARRefund>();
            refund.PaymentBy = deposit.GLAccount;
            refund.RefundAmount = 60;
            deposit.Refund.Add(refund);
            ARForfeit forfeit = os.CreateObject<ARForfeit>();
            forfeit.PostToAccount = Account("5100-0000");
            forfeit.ForfeitAmount = 50;
            deposit.Forfeit.Add(forfeit);
            // Refund 60 plus forfeit 50 is 110 against a deposit of 100, which leaves −10.00
            // outstanding. This check raises UserFriendlyException, not ValidationException.
            var refused = Assert.Throws<UserFriendlyException>(() => os.CommitChanges());
            Assert.StartsWith("Total amount of Transferred Amount, Forfeited Amount and Refund Amount cannot be greater than Outstanding Amount.", refused.Message);
            Assert.Contains("Outstanding Amount  :    -10.00", refused.Message);

            // 60 + 40 equals the 100 deposit exactly, so the commit is accepted.
            forfeit.ForfeitAmount = 40;
            os.CommitChanges();
            Assert.Equal(60, deposit.TotalRefund);
            Assert.Equal(40, deposit.TotalForfeit);
        }

        [Fact]
        public void LatePaymentChargesComputeInterestFromTheOptionsAndTheInterestInvoiceStopsAtTheLicence()
        {
            MasterData();
            Session session = ((XPObjectSpace)os).Session;
            // The interest options are stored as system data on the same session that
            // FinanceCharge reads from.
            SystemData.SetSystemData(session, "LatePaymentCharges", true);
            SystemData.SetSystemData(session, "AnnualInterestRate", 12m);
            SystemData.SetSystemData(session, "GracePeriod", 7);
            term.TermDays = 30;
            SalesInvoices invoice = os.CreateObject<SalesInvoices>();
            invoice.Debtor = debtor;
            invoice.Term = term;
            invoice.SalesInvoiceDate = invoice.PostingDate = new DateTime(2026, 1, 1);
            SalesInvoiceDetails line = os.CreateObject<SalesInvoiceDetails>();
            invoice.SalesInvoiceDetailsCollection.Add(line);
            line.Stock = stock; line.Qty = 1; line.UnitPrice = 365;
            os.CommitChanges();

            // Due 31 January: within the grace days nothing is charged.
            FinanceCharge charge = new FinanceCharge(session) { AssessmentDate = new DateTime(2026, 2, 7) };
            // The assessment falls inside the 7 grace days after the due date, so the inquiry
            // finds no overdue invoice.
            charge.FinanceChargeInquiry(session);
            Assert.Empty(charge.FinanceChargeDetails);

            // 30 days overdue at 12% a year on 365.00.
            charge = new FinanceCharge(session) { AssessmentDate = new DateTime(2026, 3, 2) };
            charge.FinanceChargeInquiry(session);
            FinanceChargeDetail detail = Assert.Single(charge.FinanceChargeDetails);
            Assert.Equal(365m, detail.OverdueBalance);
            // 365 × 0.12 / 365 per day is 0.12, and 0.12 × 30 days = 3.60. The days are counted
            // from the due date, not from the end of the grace period. The charge is compared only
            // after rounding to cents.
            Assert.Equal(3.60m, Math.Round(detail.Charge, 2));

            // Category and group ranges are taken by code: B is stored before A, so the keys run
            // against the codes.
            DebtorCategory categoryB = os.CreateObject<DebtorCategory>();
            categoryB.CategoryCode = "B";
            DebtorGroup groupB = os.CreateObject<DebtorGroup>();
            groupB.GroupCode = "B";
            os.CommitChanges();
            debtor.Category = os.CreateObject<DebtorCategory>();
            debtor.Category.CategoryCode = "A";
            debtor.Group = os.CreateObject<DebtorGroup>();
            debtor.Group.GroupCode = "A";
            os.CommitChanges();
            FinanceCharge byCode = new FinanceCharge(session) { AssessmentDate = charge.AssessmentDate, CategoryFrom = debtor.Category, CategoryTo = categoryB };
            byCode.FinanceChargeInquiry(session);
            // A range from A to B by code covers the debtor in category A, so exactly its one
            // invoice is found.
            Assert.Single(byCode.FinanceChargeDetails);
            byCode = new FinanceCharge(session) { AssessmentDate = charge.AssessmentDate, GroupFrom = debtor.Group, GroupTo = groupB };
            byCode.FinanceChargeInquiry(session);
            Assert.Single(byCode.FinanceChargeDetails);

            // The finance charge account is offered only to a licensed installation, so the
            // interest invoice can't be raised here.
            var matrix = new DefaultInterfaceAccountMatrix();
            matrix.PopulateMatrixItems(os);
            Assert.DoesNotContain(matrix.MatrixItems, m => m.DIAType == DIAType.FinanceChargeAccount);
            // Proceed marks the only detail for invoicing. The test expects the missing-account
            // exception instead of an invoice.
            detail.Proceed = true;
            Assert.Throws<PelriNo.Exceptions.DefaultInterfaceAccountNotDefined>(() => charge.GenerateInvoice(session, new System.Text.StringBuilder()));
        }

        [Fact]
        public void AnOverdueInvoicePaidInFullAddsNoMinimumLateCharge()
        {
            MasterData();
            Session session = ((XPObjectSpace)os).Session;
            SystemData.SetSystemData(session, "LatePaymentCharges", true);
            SystemData.SetSystemData(session, "AnnualInterestRate", 12m);
            SystemData.SetSystemData(session, "MinimumLatePaymentCharge", 5m);
            term.TermDays = 30;
            // Select is lazy, and ToArray runs it, so the 365.00 and 100.00 invoices are created
            // and committed in that order. The AR records are read back by Id.
            Invoices[] invoices = new[] { 365m, 100m }.Select(price =>
            {
                SalesInvoices invoice = os.CreateObject<SalesInvoices>();
                invoice.Debtor = debtor;
                invoice.Term = term;
                invoice.SalesInvoiceDate = invoice.PostingDate = new DateTime(2026, 1, 1);
                SalesInvoiceDetails line = os.CreateObject<SalesInvoiceDetails>();
                invoice.SalesInvoiceDetailsCollection.Add(line);
                line.Stock = stock; line.Qty = 1; line.UnitPrice = price;
                os.CommitChanges();
                return os.GetObjects<Invoices>().Single(i => i.Id == invoice.Id);
            }).ToArray();

            // The 100.00 invoice is paid in full before it falls due.
            ARReceipt receipt = os.CreateObject<ARReceipt>();
            receipt.Debtor = debtor; receipt.GLAccount = Account("3100-0000"); receipt.Amount = 100m;
            receipt.DocDate = new DateTime(2026, 1, 15);
            // The receipt is knocked off against the 100.00 invoice only, through its knockoff
            // item.
            receipt.ARMatch.KnockoffItems.Single(i => i.PayFor == invoices[1]).Payment = 100m;
            os.CommitChanges();

            // Only the unpaid 365.00 is charged: 3.60 for 30 days, raised to the minimum of 5.00.
            FinanceCharge charge = new FinanceCharge(session) { AssessmentDate = new DateTime(2026, 3, 2) };
            charge.FinanceChargeInquiry(session);
            FinanceChargeDetail detail = Assert.Single(charge.FinanceChargeDetails);
            Assert.Equal(365m, detail.OverdueBalance);
            Assert.Equal(5m, detail.Charge);
        }

        [Fact]
        public void AForeignInvoiceConvertsAtTheRateAndRevaluationPostsTheUnrealisedGain()
        {
            MasterData();
            Currencies usd = os.CreateObject<Currencies>();
            usd.CurrencyCode = "USD";
            usd.Description = "US Dollar";
            usd.DefaultSalesRate = usd.DefaultPurchaseRate = 4.2m;
            usd.ForexGainAccount = Account("5200-0000");
            usd.ForexLossAccount = Account("6200-0000");
            Debtors foreignDebtor = os.CreateObject<Debtors>();
            foreignDebtor.CompanyName = "Customer USD";
            foreignDebtor.ControlAccount = Account("3000-0100");
            foreignDebtor.Currency = usd;
            foreignDebtor.Term = term;
            os.CommitChanges();

            SalesInvoices invoice = os.CreateObject<SalesInvoices>();
            invoice.Debtor = foreignDebtor;
            invoice.Term = term;
            invoice.SalesInvoiceDate = invoice.PostingDate = new DateTime(2026, 1, 1);
            SalesInvoiceDetails line = os.CreateObject<SalesInvoiceDetails>();
            invoice.SalesInvoiceDetailsCollection.Add(line);
            line.Stock = stock; line.Qty = 1; line.UnitPrice = 100;
            os.CommitChanges();
            // The invoice takes the USD DefaultSalesRate of 4.2, so 100 becomes 420 local.
            Assert.Equal(4.2m, invoice.CurrencyRate);
            Invoices arInvoice = application.CreateObjectSpace().GetObjectByKey<Invoices>(invoice.Id);
            Assert.Equal(100m, arInvoice.NetTotalAmount);
            Assert.Equal(420m, arInvoice.NetTotalAmountLocal);
            // Each line shows local then foreign amounts in USD: the debtor account is debited 420
            // and 100, and the sales account is credited.
            Assert.Equal(new[] { foreignDebtor.GLAccount.GLAccountCode + " 420 100 USD", "5000-0000 -420 -100 USD" }, Ledger(invoice.Id));

            // USD 100 received into a USD bank account at 4.2, revalued at 4.5 at the month's end.
            GLAccount bank = Account("3200-0000");
            bank.Currency = usd;
            bank.SACode = SAType.BAC;
            bank.IsRevaluation = true;
            DebtorDeposits deposit = os.CreateObject<DebtorDeposits>();
            deposit.Debtor = foreignDebtor;
            deposit.DocCode = "DP-0001";
            deposit.DocDate = new DateTime(2026, 1, 2);
            deposit.Currency = usd;
            deposit.GLAccount = bank;
            deposit.Deposit = Account("4100-0000");
            deposit.Amount = 100;
            var matrix = new DefaultInterfaceAccountMatrix();
            matrix.PopulateMatrixItems(os);
            foreach (var item in matrix.MatrixItems.Where(m => m.DIAType.ToString().Contains("ForeignExchange") || m.DIAType.ToString().StartsWith("UnrealisedForex")))
                item.GLAccount = Account("7000-" + (int)item.DIAType);
            matrix.SaveChanges(os);
            TransactionCodes journalCode = os.CreateObject<TransactionCodes>(); // the journals' code comes with the database
            journalCode.Name = "Journal";
            journalCode.Format = "JV-{n4}";
            journalCode.IsDefault = true;
            os.CommitChanges();

            // The rate rises from the 4.2 at which the deposit was booked to 4.5.
            usd.DefaultSalesRate = 4.5m;
            AdvanceCurrencyRevaluationGL revaluation = os.CreateObject<AdvanceCurrencyRevaluationGL>();
            revaluation.Date = new DateTime(2026, 1, 31);
            revaluation.Generate();
            os.CommitChanges();

            Journal journal = revaluation.AdvanceCurrencyRevaluationJournalLinks.Single().Journal;
            Assert.Equal("JV-0001", journal.DocCode);
            // 100 × (4.5 − 4.2) = 30 local gain. The bank account is debited 30 and the unrealised
            // gain account credited 30, with no foreign amount, in the local currency.
            Assert.Equal(new[] { "3200-0000 30 0 MYR", "7000-" + (int)DIAType.UnrealisedForexGainGL + " -30 0 MYR" }, Ledger(journal.Id));
        }

        [Fact]
        public void ANewInvoiceInAnotherCurrencyThanItsCustomersTakesThatCurrencysPeriodRate()
        {
            MasterData();
            Currencies usd = os.CreateObject<Currencies>(), sgd = os.CreateObject<Currencies>();
            usd.CurrencyCode = "USD"; usd.Description = "US Dollar"; usd.DefaultSalesRate = usd.DefaultPurchaseRate = 4.2m;
            sgd.CurrencyCode = "SGD"; sgd.Description = "Singapore Dollar"; sgd.DefaultSalesRate = sgd.DefaultPurchaseRate = 3m;
            int id = 1;
            // The deconstructed currency is a local that hides the field of the same name inside
            // the loop. Account still stamps the field's local currency on the forex accounts. The
            // counter id numbers both the period rows and the account codes.
            foreach (var (currency, rate) in new[] { (usd, 4.4m), (sgd, 3.1m) })
            {
                currency.ForexGainAccount = currency.ForexLossAccount = Account("5200-000" + id);
                CurrencyRateByPeriod period = os.CreateObject<CurrencyRateByPeriod>();
                period.Id = id++; period.CurrencyId = currency; period.SalesRate = rate;
                period.DateFrom = new DateTime(2026, 1, 1); period.DateTo = new DateTime(2026, 1, 31);
            }
            Debtors foreignDebtor = os.CreateObject<Debtors>();
            foreignDebtor.CompanyName = "Customer USD";
            foreignDebtor.ControlAccount = Account("3000-0100");
            foreignDebtor.Currency = usd;
            foreignDebtor.Term = term;
            os.CommitChanges();

            // The user bills this customer in SGD and then sets the invoice date.
            SalesInvoices invoice = os.CreateObject<SalesInvoices>();
            invoice.Debtor = foreignDebtor;
            invoice.Term = term;
            invoice.Currency = sgd;
            invoice.SalesInvoiceDate = invoice.PostingDate = new DateTime(2026, 1, 5);
            SalesInvoiceDetails line = os.CreateObject<SalesInvoiceDetails>();
            invoice.SalesInvoiceDetailsCollection.Add(line);
            line.Stock = stock; line.Qty = 1; line.UnitPrice = 100;
            os.CommitChanges();

            // The rate is SGD's period rate of 3.1, not SGD's default of 3 or the customer's USD
            // rate. 100 × 3.1 = 310 local.
            Assert.Equal(3.1m, invoice.CurrencyRate);
            Assert.Equal(310m, application.CreateObjectSpace().GetObjectByKey<Invoices>(invoice.Id).NetTotalAmountLocal);
        }

        /// <summary>
        /// Reads the committed GL lines of one document as account code, local net, foreign net and
        /// currency code, sorted so that two calls compare equal when the postings match.
        /// </summary>
        string[] Ledger(Guid document) => application.CreateObjectSpace().GetObjects<GLTransaction>(CriteriaOperator.Parse("DocumentId = ?", document))
            .Select(t => t.GLAccount.GLAccountCode + " " + (t.DebitLocal - t.CreditLocal).ToString("0.##") + " " + (t.DebitForeign - t.CreditForeign).ToString("0.##") + " " + t.Currency.CurrencyCode)
            .OrderBy(t => t).ToArray();

        [Fact]
        public void APOSSalePaidPartlyByCardPostsItsCashToTheCashAccountAgainWhenSavedAgain()
        {
            MasterData();
            // The interface account row is fetched by the integer value of
            // DIAType.CashFromCashSales as its key.
            os.GetObjectByKey<DefaultInterfaceAccounts>((int)DIAType.CashFromCashSales).GLAccount = Account("3100-0000");
            BS.BO.POS.POSAccountPreset card = os.CreateObject<BS.BO.POS.POSAccountPreset>();
            card.Type = "CARD";
            card.ReceivedAccount = Account("3200-0000");
            os.CommitChanges();

            BS.BO.POS.POSCashSales sale = os.CreateObject<BS.BO.POS.POSCashSales>();
            sale.Term = term;
            CashSalesDetails line = os.CreateObject<CashSalesDetails>();
            sale.CashSalesDetailsCollection.Add(line);
            line.Stock = stock; line.Qty = 1; line.UnitPrice = 100;
            sale.Payment = os.CreateObject<BS.BO.POS.POSPayment>();
            // Cash 70 plus 30 by card covers the 100 sale. The card part is posted through the
            // preset's ReceivedAccount.
            sale.Payment.Total = sale.Payment.NetTotal = 100; sale.Payment.Cash = 70; sale.Payment.Other = 30;
            BS.BO.POS.POSPaymentDetails cardPayment = os.CreateObject<BS.BO.POS.POSPaymentDetails>();
            cardPayment.POSAccountPreset = card; cardPayment.Amount = 30;
            sale.Payment.POSPaymentDetailsCollection.Add(cardPayment);
            os.CommitChanges();
            string[] posted = Ledger(sale.Id);
            Assert.Contains(posted, l => l.StartsWith("3100-0000 "));

            sale.ChequeNo = "Edited";
            os.CommitChanges();
            // Saving an edit that does not touch amounts must give exactly the same ledger, so the
            // cash line at 3100-0000 is neither lost nor doubled.
            Assert.Equal(posted, Ledger(sale.Id));
        }

        [Fact]
        public void ATaxInclusiveDepositTakenGivesItsAmountBeforeTax()
        {
            MasterData();
            Session session = ((XPObjectSpace)os).Session;
            new GSTPresetAccount(session, GSTPresetAccountType.GSTFromDeposit) { GLAccount = Account("2200-0000") };
            TaxCodes sr = os.CreateObject<TaxCodes>();
            sr.TaxCode = "SR"; sr.IsOutputTax = true; sr.TaxRate = 0.06m; sr.GLAccount = Account("2300-0000");
            // The tax type is looked up by its name text rather than by key.
            sr.TaxType = os.FindObject<TaxTypes>(new BinaryOperator("TaxType", "Standard-rated"));
            os.CommitChanges();

            Deposits deposit = os.CreateObject<Deposits>();
            deposit.Debtor = debtor;
            deposit.TaxCode = sr;
            deposit.Amount = 106;
            // 53.00 taken from a deposit of 106.00 with 6% tax in it is 50.00 before tax.
            Assert.Equal(50m, new DepositOutstandingItem(deposit, 106) { TakenAmt = 53 }.GetTakenAmountBeforeTax());
        }

        [Fact]
        public void AStatementOfAccountWithNoLinesListsItsChequesAndQueriesItsSummary()
        {
            // A statement built only from master data has no lines to list.
            MasterData();
            StatementOfAccountData statement = os.CreateObject<StatementOfAccountData>();
            statement.Debtor = debtor;
            statement.DateTo = new DateTime(2026, 1, 31);
            // Until IncludePDCheque is set, the cheque list is null rather than empty.
            Assert.Null(statement.PostDatedChequeReceived);
            statement.IncludePDCheque = true;
            // Once cheques are included the list exists, and it is empty because this debtor has
            // no post-dated cheques.
            Assert.Empty(statement.PostDatedChequeReceived);
            // The summary comes from a server function, which the in-memory store does not run.
            Assert.Contains("FN_GetARStatementSummary", Assert.Throws<NotSupportedException>(() => statement.Summary).Message);
        }
    }
}
