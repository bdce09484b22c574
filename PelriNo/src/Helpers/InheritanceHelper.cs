/*
 * Turns source business documents into the accounting documents that share their key and posts
 * those to the general ledger. It also rebuilds the detail lines of AR receipts and AP payments.
 * Each document posting checks the debtor or creditor (the foreign account adjustment has no such
 * check). It then finds the target in the session's transaction or creates it under the source's
 * Id, clears the old details, adds one detail per grouped source line, copies header values with
 * CopyDocValues, sets the code and source fields, and calls GLPostingHelper.PostDocToGL. The
 * receipt and payment builders delete the existing lines and derive new ones from matched
 * knock-off items: either service-tax lines plus a remainder line, or one debtor or creditor line
 * plus negative withholding lines that gross it up. The copy extensions at the end match members
 * by name through XPO class metadata and reflection.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PelriNo.BO;
using PelriNo.BO.AdvanceCurrency;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Posting;
using PelriNo.BO.Purchase;
using PelriNo.BO.Sales;
using PelriNo.Common;
using PelriNo.Common.Helpers;
using PelriNo.Sys;
using SYSAVEL.ERP.Sys.Plugin.Base;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Holds no state of its own. Every method works only through its arguments, the global country
    /// code, stored system settings and the session that the arguments belong to or that is passed
    /// in. Several methods are extension methods on XPO objects, so the posting code calls
    /// CopyDocValues and CopyItemValues as if they were members of the target documents.
    /// </summary>
    public static class InheritanceHelper
    {

        /// <summary>
        /// Rebuilds an AR receipt's detail lines. There is one service-tax line per matched
        /// knock-off item whose document carries SST, then one remainder line. Existing lines and
        /// their SSTMatched rows are deleted first, so running this again yields the same set. The
        /// first SST tax code found that is active and has a positive rate is used. If none exists,
        /// the rate arithmetic throws.
        /// </summary>
        public static Receipt PostServiceTaxARReceiptToReceipt(ARReceipt receipt)
        {
            // Every query, deletion and new line below uses the receipt's own session, so the
            // rebuilt details and the SST match rows stay in the same session as the receipt.
            Session session = receipt.Session;
            // Old lines and their match rows are cleared only when the receipt has a debtor. Each
            // pass deletes the line at index 0 until none remain.
            if (receipt.Debtor != null)
            {
                while (receipt.Details.Count > 0) receipt.Details[0].Delete();
                // Old SST match rows point at the details just deleted. They must go too, or the
                // earlier matched amounts below would count them twice.
                var sstDetails = session.Query<SSTMatched>().Where(o => o.ReceiptDetail != null && o.ReceiptDetail.Receipt == receipt).ToList();
                session.Delete(sstDetails);
            }

            // Running totals of the service lines made below, in document currency and in local
            // currency. At the end the remainder line is the receipt's net total minus these, so
            // any amount not put on a service line still posts to the debtor.
            decimal itemAmt, itemAmtLocal, subtotal = 0, tsubtotalLocal = 0;
            // Position counter for new lines. Service lines take 1, 2 and so on in the order the
            // matched knock-off items are visited, and the remainder line takes the next free
            // value after the last service line.
            int seq = 1;

            // The enum cast compares the two TaxDescription values by their numeric value.
            // FirstOrDefault with no ordering leaves the choice among several qualifying codes to
            // the query. The code found supplies the rate, the GL account and the TaxCode set on
            // each service line.
            var svcTax = session.Query<TaxCodes>().Where(o => (int)o.TaxDescription == (int)Common.TaxDescription.SVT && o.IsActive && o.TaxRate > 0).FirstOrDefault();

            // Only items flagged Match are visited. Each carries this receipt's Payment against
            // one document reached through PayFor, and a TotalPaid that is taken off the document
            // amount below.
            foreach (var item in receipt.ARMatch.KnockoffItems.Where(o => o.Match))
            {
                // Only documents that report service tax get a separate line. Everything else
                // falls into the remainder line.
                if ((!(item.PayFor.Doc is IServiceTaxAccountDoc)) || (!((IServiceTaxAccountDoc)item.PayFor.Doc).HasServiceTax()))
                    continue;

                // The document amount and its service-taxable total are the two sides of the ratio
                // used below. Both start at the full document values and are then reduced by what
                // earlier matches and TotalPaid already account for.
                var payforAmount = item.PayFor.Amount;
                // The as-cast cannot be null here, because the check above skips any document that
                // does not implement IServiceTaxAccountDoc.
                var payforServiceTaxAmount = (item.PayFor.Doc as IServiceTaxAccountDoc).TotalServiceAmount;
                // Holds the sum of the earlier matched amounts for this document. It stays zero
                // when no live match rows exist, which is the case the TotalPaid fallback below
                // looks for.
                var payforServiceTaxLocalAmount = 0m;
                var taxableDoc = item.PayFor.Doc as ITaxableAccountPastDoc;
                if (taxableDoc != null)
                    payforServiceTaxAmount = taxableDoc.NetTotalAmountLocal; //VAT

                // Finds every earlier SST match against the same invoice or debit note. Each match
                // row carries exactly one of Invoice or ARDN.
                var otherMatchedSSTList = session.Query<SSTMatched>().Where(o => (o.Invoice.Id == item.PayFor.KnockoffRefId && o.ARDN == null) || (o.ARDN.Id == item.PayFor.KnockoffRefId && o.Invoice == null)).ToList<SSTMatched>();
                // The query returns soft-deleted match rows too, so each branch below tests
                // IsDeleted itself. Rows that are live but tied to none of a receipt line, credit
                // note or journal line add nothing.
                foreach (SSTMatched sstMatch in otherMatchedSSTList)
                {
                    // Soft-deleted matches are ignored. A live match tied to a receipt line counts
                    // that line's net amount. A match tied to a credit note or journal line counts
                    // its matched payment.
                    if (sstMatch.IsDeleted == false && sstMatch.ReceiptDetail != null) //SST Receipt
                    {
                        // For a receipt-line match, the net amount of that line is counted, not
                        // the MatchPayment stored on the row. itemAmtLocal is only scratch space
                        // inside this loop and is set again before it is used for a line.
                        itemAmtLocal = sstMatch.ReceiptDetail.NetAmount;
                        payforServiceTaxLocalAmount += itemAmtLocal;
                    }
                    else if (sstMatch.IsDeleted == false && (sstMatch.ARCN != null || sstMatch.JournalDetail != null)) //SST Payment as a short payment
                    {
                        itemAmtLocal = sstMatch.MatchPayment;
                        payforServiceTaxLocalAmount += itemAmtLocal;
                    }
                }

                // When the taxable total differs from the document amount, the earlier matched
                // amount comes off the taxable total first. When they are equal, TotalPaid stands
                // in for it if nothing was matched, and the taxable total is reduced by that. Both
                // branches reduce the outstanding document amount by TotalPaid.
                if (payforServiceTaxAmount != payforAmount)
                {
                    // Example: taxable 1,060, document 2,120, earlier matches 200 and TotalPaid
                    // 200 leave a taxable base of 860 against an outstanding 1,920.
                    payforServiceTaxAmount -= payforServiceTaxLocalAmount;
                    if (payforServiceTaxLocalAmount == 0 && item.TotalPaid != 0)
                        payforServiceTaxLocalAmount = item.TotalPaid;
                    payforAmount -= item.TotalPaid;
                }
                else
                {
                    // Example: taxable and document both 1,060, no live match rows and TotalPaid
                    // 300. The 300 stands in for the matched amount, so both the taxable base and
                    // the outstanding amount drop to 760.
                    if (payforServiceTaxLocalAmount == 0 && item.TotalPaid != 0)
                        payforServiceTaxLocalAmount = item.TotalPaid;
                    payforServiceTaxAmount -= payforServiceTaxLocalAmount;
                    payforAmount -= item.TotalPaid;

                }

  
                // A zero or negative remaining taxable amount means the tax is already covered, so
                // no line is made.
                if (payforServiceTaxAmount > 0)
                {
                    // The share of this payment that is service-tax-bearing is the remaining
                    // taxable amount over the remaining document amount, times this payment.
                    // Example: 1,060 taxable of 2,120 outstanding, paying 1,000, gives 500.00. A
                    // remaining document amount of zero makes this divide by zero.
                    itemAmt = AdjustmentHelper.RoundUp(payforServiceTaxAmount / payforAmount * item.Payment, 2, MidpointRounding.AwayFromZero);
                    // The local amount is taken from the already rounded foreign amount, not from
                    // the unrounded share. Example: 500.00 at a currency rate of 4.2 gives
                    // 2,100.00.
                    itemAmtLocal = AdjustmentHelper.RoundUp(itemAmt * receipt.CurrencyRate, 2, MidpointRounding.AwayFromZero);

                    // Takes the tax out of a tax-inclusive amount. Example: 500.00 at a rate of
                    // 0.06 gives 500 × 0.06 / 1.06 = 28.30.
                    var svctaxamt = AdjustmentHelper.RoundUp(itemAmt * svcTax.TaxRate / (1 + svcTax.TaxRate), 2, MidpointRounding.AwayFromZero);
                    //if full payment used, the subtotal amount will take the saved value to avoid recalculation on old SST value
                    if (payforAmount == item.Payment)
                    {
                        // On the payment that settles the document, the tax is re-based on the net
                        // SST credit posted to the GL for it, less the tax already matched by
                        // other rows. This way rounding on earlier part payments cannot leave a
                        // residue.
                        decimal preSvcTaxTotalPaymentForeign = session.Query<GLTransaction>().Where(o => o.GLAccount == svcTax.GLAccount && o.DocumentId == item.PayFor.Doc.Id).Sum(o => o.CreditForeign - o.DebitForeign);
                        // When no SST was posted to the GL for the document, the document's own
                        // tax total is used, but only if its tax code posts to the same SST
                        // account.
                        if (preSvcTaxTotalPaymentForeign == 0 && item.PayFor.Doc is ITaxableAccountPastDoc && (item.PayFor.Doc as ITaxableAccountPastDoc).TaxCode.GLAccount == svcTax.GLAccount)
                            preSvcTaxTotalPaymentForeign = (item.PayFor.Doc as ITaxableAccountPastDoc).TaxTotalAmount;

                        // Each live earlier match's MatchTax comes off the GL figure, leaving the
                        // tax still unmatched for this document. Example: 60.00 credited to the
                        // SST account with 31.70 already matched leaves 28.30 for this final line.
                        if (otherMatchedSSTList.Count > 0) //reduce matched amounts excluding soft delete
                        {
                            foreach (SSTMatched sstItem in otherMatchedSSTList)
                            {
                                if (!sstItem.IsDeleted)
                                    preSvcTaxTotalPaymentForeign -= sstItem.MatchTax;
                            }
                        }

                        // Together these two lines set svctaxamt to the remaining figure, whatever
                        // the proportional calculation gave. Example: a share that rounds to 28.31
                        // against a remaining 28.30 records 28.30 as MatchTax.
                        if (preSvcTaxTotalPaymentForeign != svctaxamt)
                            svctaxamt += preSvcTaxTotalPaymentForeign - svctaxamt;
                    }

                    // A service line never posts before the tax date of the document it pays. The
                    // later of the two dates is used.
                    var postingDate = receipt.TaxDate;
                    if ((item.PayFor.Doc as ITaxDate).TaxDate > receipt.TaxDate)
                        postingDate = (item.PayFor.Doc as ITaxDate).TaxDate;

                    // The service line carries the SST tax code but a zero TaxAmount and TaxRate,
                    // so no tax is computed on the line itself. The tax part is recorded as
                    // MatchTax on the SSTMatched row below. ReferenceNo takes the paid document's
                    // code so each line traces back to it, and ServicePostingDate takes the date
                    // chosen above.
                    var receiptDetail = new ReceiptDetail(session)
                    {
                        Amount = itemAmt,
                        AmountLocal = itemAmtLocal,
                        SubAmount = itemAmt,
                        SubAmountLocal = itemAmtLocal,
                        CostCentre = receipt.CostCentre,
                        Department = receipt.Department,
                        Description = receipt.Description,
                        DetailDescriptionHolder = receipt.Description,
                        GLAccount = receipt.Debtor.GLAccount,
                        IsTaxInclusive = false,
                        ItemTypeCode = string.Empty,
                        NetAmount = itemAmt,
                        NetAmountLocal = itemAmtLocal,
                        Pos = seq,
                        Project = receipt.Project,
                        ReferenceNo = item.PayForCode,
                        TaxAmount = 0,
                        TaxAmountLocal = 0,
                        TaxExclusiveAmount = itemAmt,
                        TaxExclusiveAmountLocal = itemAmtLocal,
                        Note = receipt.Notes,
                        TaxCode = svcTax,
                        TaxRate = 0,
                        ServicePostingDate = postingDate,
                    };

                    // Only service lines that are actually created add to these totals. A skipped
                    // item leaves its whole payment in the remainder line.
                    subtotal += itemAmt;
                    tsubtotalLocal += itemAmtLocal;
                    seq++;
                    // Ids are assigned before the line joins the collection, so the match row
                    // created below can refer to it.
                    receiptDetail.Id = Guid.NewGuid();
                    receipt.Details.Add(receiptDetail);

                    // Invoices and ARDN are exclusive here, so at most one of these is set.
                    Invoices invoice = null;
                    if (item.PayFor.Doc is Invoices)
                        invoice = item.PayFor.Doc as Invoices;
                    ARDN ardn = null;
                    if (item.PayFor.Doc is ARDN)
                        ardn = item.PayFor.Doc as ARDN;

                    if (receiptDetail != null)
                    {
                        // The helper is asked by document Id and a type tag: INV for invoices,
                        // ARDN for debit notes. An empty or null answer is what allows the match
                        // row to be written.
                        var badDebtValidation = new BadDebtValidationHelper();

                        // Documents that GetBadDebtDocuments returns anything for get no SST match
                        // row. The receipt line is still added.
                        if (invoice != null)
                        {
                            string baddebtCom = badDebtValidation.GetBadDebtDocuments(session, invoice.Id, "INV");
                            if (string.IsNullOrEmpty(baddebtCom))
                            {
                                //Create SSTMatched
                                SSTMatched sstMatched = new SSTMatched(session) { ReceiptDetail = receiptDetail, Invoice = invoice, ARDN = ardn, MatchPayment = itemAmt, MatchPaymentLocal = itemAmtLocal, MatchTax = svctaxamt };
                            }
                        }
                        else if (ardn != null)
                        {
                            string baddebtCom = badDebtValidation.GetBadDebtDocuments(session, ardn.Id, "ARDN");
                            if (string.IsNullOrEmpty(baddebtCom))
                            {
                                //Create SSTMatched
                                SSTMatched sstMatched = new SSTMatched(session) { ReceiptDetail = receiptDetail, Invoice = invoice, ARDN = ardn, MatchPayment = itemAmt, MatchPaymentLocal = itemAmtLocal, MatchTax = svctaxamt };
                            }
                        }
                        else
                        {
                            //Create SSTMatched
                            SSTMatched sstMatched = new SSTMatched(session) { ReceiptDetail = receiptDetail, Invoice = invoice, ARDN = ardn, MatchPayment = itemAmt, MatchPaymentLocal = itemAmtLocal, MatchTax = svctaxamt };
                        }
                    }
                }
            }

            // Whatever part of the receipt is not covered by service lines goes to a single plain
            // debtor line. Example: net 1,000 with 500 on service lines leaves a 500 line. When
            // the service lines cover the whole net amount, no extra line is added.
            itemAmt = receipt.NetTotalAmount - subtotal;
            itemAmtLocal = receipt.NetTotalAmountLocal - tsubtotalLocal;

            // Any non-zero difference gets a line. That includes a few cents left by rounding on
            // the service lines, or a negative amount when the service lines add up to more than
            // the net total.
            if (itemAmt != 0)
            {
                // Unlike the service lines, this line carries no tax code, no tax-exclusive
                // amounts and no ServicePostingDate, and its ReferenceNo is the receipt's own.
                var receiptDetails = new ReceiptDetail(session)
                {
                    Amount = itemAmt,
                    AmountLocal = itemAmtLocal,
                    SubAmount = itemAmt,
                    SubAmountLocal = itemAmtLocal,
                    CostCentre = receipt.CostCentre,
                    Department = receipt.Department,
                    Description = receipt.Description,
                    DetailDescriptionHolder = receipt.Description,
                    GLAccount = receipt.Debtor.GLAccount,
                    IsTaxInclusive = false,
                    ItemTypeCode = string.Empty,
                    NetAmount = itemAmt,
                    NetAmountLocal = itemAmtLocal,
                    Pos = seq,
                    Project = receipt.Project,
                    ReferenceNo = receipt.ReferenceNo,
                    TaxAmount = 0,
                    TaxAmountLocal = 0,
                    Note = receipt.Notes,
                    TaxCode = null,
                    TaxRate = 0,
                };

                receiptDetails.Id = Guid.NewGuid();
                receipt.Details.Add(receiptDetails);
            }

            // The receipt is changed in place, and the return value is the same object that was
            // passed in.
            return receipt;
        }

        /// <summary>
        /// Rebuilds a receipt as one debtor line at Pos 1. For the PH setup it adds negative
        /// withholding tax and withholding VAT lines from Pos 2 onward, then grosses the debtor
        /// line up by their totals.
        /// </summary>
        public static Receipt PostARReceiptToReceipt(Receipt receipt)
        {
            Session session = receipt.Session;
            // Unsaved copies of the withholding tax and withholding VAT rows of the details about
            // to be deleted. The per-item pass below reads them only when useQSyncFunc is set.
            // Otherwise it reloads the rows from the session.
            List<ARMatchedDataByWTax> aRMatchedDataByWTaxes = new List<ARMatchedDataByWTax>();
            List<ARMatchedDataByWVat> aRMatchedDataByWVats = new List<ARMatchedDataByWVat>();
            // Currently this is only for PH country
            bool useQSyncFunc = false;
            // The stored system setting, with MY as its default, is read only when GlobalData has
            // no country code. So useQSyncFunc is true only when the global code is unset and the
            // stored setting says PH. A global code of PH leaves it false.
            if (GlobalData.CountryCode == null)
            {
                if (SystemData.GetSystemData<string>(session, nameof(GlobalData.CountryCode), "MY") == "PH")
                    useQSyncFunc = true;
            }

            // The loop copies the first detail's withholding rows and then deletes that detail, so
            // it ends once Details is empty. Without a debtor the old lines are kept.
            if (receipt.Debtor != null)
            {
                // Before each old detail is deleted, its withholding rows are copied into new
                // unsaved objects. The per-item pass below can then re-link them to fresh lines.
                while (receipt.Details.Count > 0)
                {
                    // The non-short-circuit | gives the same result as || here, because both sides
                    // are plain values with no side effects. Copies are gathered when the global
                    // code is PH or useQSyncFunc is set.
                    if (GlobalData.CountryCode == "PH" | useQSyncFunc)
                    {
                        // Both queries are rebuilt and run again on every pass of the loop, once
                        // for each old detail, each time filtered to the detail at index 0.
                        var PrepareWHTReceipt = session.Query<ARMatchedDataByWTax>();
                        // Withholding tax rows with a zero payment or zero tax are not carried
                        // over. Withholding VAT rows, below, are carried regardless.
                        var PrepareWHTMatchedData = PrepareWHTReceipt.Where(o => o.ReceiptDetail == receipt.Details[0] && o.Payment != 0 && o.WTaxAmount != 0).ToList();
                        foreach (var args in PrepareWHTMatchedData)
                        {
                            // A row without ARMatchedData is not copied, because the copies are
                            // later found again only by ARMatchedData.Id.
                            if (args.ARMatchedData != null)
                            {
                                // The copy takes every field shown except ReceiptDetail. That link
                                // is set only when a new withholding line is created for the copy
                                // below.
                                ARMatchedDataByWTax armatchedwtactobeAdded = new ARMatchedDataByWTax(session)
                                {
                                    ARMatchedData = args.ARMatchedData,
                                    Payment = args.Payment,
                                    PaymentLocal = args.PaymentLocal,
                                    PayForWTaxCode = args.PayForWTaxCode,
                                    WTaxAmount = args.WTaxAmount,
                                    WTaxAmountLocal = args.WTaxAmountLocal,
                                    PaymentOwner = args.PaymentOwner,
                                    MatchedData = args.MatchedData,
                                    Pos = args.Pos
                                };
                                aRMatchedDataByWTaxes.Add(armatchedwtactobeAdded);
                            }
                        }

                        var PrepareWVatReceipt = session.Query<ARMatchedDataByWVat>();
                        // Withholding VAT rows are selected by their detail alone, with no filter
                        // on zero amounts.
                        var PrepareWVatMatchedData = PrepareWVatReceipt.Where(o => o.ReceiptDetail == receipt.Details[0]).ToList();
                        foreach (var args in PrepareWVatMatchedData)
                        {
                            if (args.ARMatchedData != null)
                            {
                                ARMatchedDataByWVat armatchedwvactobeAdded = new ARMatchedDataByWVat(session)
                                {
                                    ARMatchedData = args.ARMatchedData,
                                    Payment = args.Payment,
                                    PaymentLocal = args.PaymentLocal,
                                    PayForWVatCode = args.PayForWVatCode,
                                    WVatAmount = args.WVatAmount,
                                    WVatAmountLocal = args.WVatAmountLocal,
                                    PaymentOwner = args.PaymentOwner,
                                    MatchedData = args.MatchedData,
                                    Pos = args.Pos
                                };
                                aRMatchedDataByWVats.Add(armatchedwvactobeAdded);
                            }
                        }
                    }
                    // Deleting the detail at index 0 shifts the next one down, so the same index
                    // is used on every pass.
                    receipt.Details[0].Delete();
                }
            }

            // Pos 1 is kept for this debtor line. The counter for the tax lines starts at 2.
            var detail = new ReceiptDetail(session)
            {
                Amount = receipt.TotalAmount,
                AmountLocal = receipt.TotalAmountLocal,
                SubAmount = receipt.SubtotalAmount,
                SubAmountLocal = receipt.SubtotalAmountLocal,
                CostCentre = receipt.CostCentre,
                Department = receipt.Department,
                Description = receipt.Description,
                DetailDescriptionHolder = receipt.Description,
                GLAccount = receipt.Debtor.GLAccount,
                IsTaxInclusive = false,
                ItemTypeCode = string.Empty,
                NetAmount = receipt.NetTotalAmount,
                NetAmountLocal = receipt.NetTotalAmountLocal,
                Pos = 1,
                Project = receipt.Project,
                ReferenceNo = receipt.ReferenceNo,
                TaxAmount = receipt.TaxTotalAmount,
                TaxAmountLocal = receipt.TaxTotalAmountLocal,
                Note = receipt.Notes,
                TaxCode = null,
                TaxRate = 0,
            };
            // The debtor line starts from the receipt's totals, including its tax totals. The
            // withholding pass below adds to its amount, subtotal and net fields only, never to
            // its tax fields.
            detail.Id = Guid.NewGuid();
            receipt.Details.Add(detail);

            // Because | binds tighter than &&, this reads as (module-and-PH | useQSyncFunc) &&
            // receipt is ARReceipt. The receipt type check always applies.
            if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.TAXSST, ModuleType.SST) && GlobalData.CountryCode == "PH") | useQSyncFunc && receipt is ARReceipt)
            {
                // Totals of the withholding tax and VAT lines created, in foreign and local
                // currency. They are added back onto the debtor line once all items are done.
                decimal createdWHTTotal = 0;
                decimal createdLocalWHTTotal = 0;
                decimal createdVatTotal = 0;
                decimal createdLocalVatTotal = 0;
                // One counter numbers all withholding lines across all items. Within each item its
                // WHT lines come before its WVat lines, and the next item continues the sequence.
                int counter = 2;

                // Only knock-off items with a positive Payment are visited. Unlike the service-tax
                // builders, the Match flag is not checked here.
                var knockOffitems = (receipt as ARReceipt).ARMatch.KnockoffItems.Where(o => o.Payment > 0).ToList();
                foreach (KnockoffDetailItem item in knockOffitems)
                {
                    // The matched-data Id ties an item to its withholding rows, both the saved
                    // copies and the rows reloaded from the session.
                    var matchedId = item.MatchedData.Id;
                    List<ARMatchedDataByWTax> filteredlist = new List<ARMatchedDataByWTax>();
                    // With no saved copies, the filtered list stays empty and the item takes the
                    // reload path below, even when useQSyncFunc is set.
                    if (aRMatchedDataByWTaxes.Count > 0)
                        filteredlist = aRMatchedDataByWTaxes.Where(a => a.ARMatchedData.Id == matchedId).ToList();
                    // Copies saved before deletion are used only under useQSyncFunc. Otherwise the
                    // rows are reloaded from the session for this matched item.
                    if (useQSyncFunc && filteredlist.Count > 0)
                    {
                        foreach (ARMatchedDataByWTax tax in filteredlist)
                        {
                            var taxAmount = tax.WTaxAmount;
                            // The local amounts are recomputed at this receipt's rate and rounded
                            // to 2 places, with midpoints away from zero. Example: 12.345 at rate
                            // 1 gives 12.35.
                            var taxAmountLocal = AdjustmentHelper.RoundUp(tax.WTaxAmount * receipt.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            // Payment local is refreshed the same way, so both local figures on
                            // the row come from this receipt's currency rate.
                            tax.PaymentLocal = AdjustmentHelper.RoundUp(tax.Payment * receipt.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            tax.WTaxAmountLocal = taxAmountLocal;


                            // Each withholding row yields one negative line posted to its tax
                            // code's creditable account, with no tax code and zero tax of its own.
                            var detail2 = new ReceiptDetail(session)
                            {
                                Amount = -taxAmount,
                                AmountLocal = -taxAmountLocal,
                                SubAmount = -taxAmount,
                                SubAmountLocal = -taxAmountLocal,
                                CostCentre = receipt.CostCentre,
                                Department = receipt.Department,
                                Description = receipt.Description,
                                DetailDescriptionHolder = receipt.Description,
                                GLAccount = tax.PayForWTaxCode.CreditableAccount,
                                IsTaxInclusive = false,
                                ItemTypeCode = string.Empty,
                                NetAmount = -taxAmount,
                                NetAmountLocal = -taxAmountLocal,
                                Pos = counter,
                                Project = receipt.Project,
                                ReferenceNo = receipt.ReferenceNo,
                                TaxAmount = 0,
                                TaxAmountLocal = 0,
                                Note = receipt.Notes,
                                TaxCode = null,
                                TaxRate = 0,
                            };

                            detail2.Id = Guid.NewGuid();
                            receipt.Details.Add(detail2);
                            // The copy is tied to its new line here. Until this point it has no
                            // ReceiptDetail.
                            tax.ReceiptDetail = detail2;

                            counter++;
                            createdWHTTotal += taxAmount;
                            createdLocalWHTTotal += taxAmountLocal;
                        }
                    }
                    else
                    {
                        // The query runs in the transaction, so rows changed but not yet committed
                        // in this session are included.
                        var wtaxreceiptMatchedData = new XPCollection<ARMatchedDataByWTax>(PersistentCriteriaEvaluationBehavior.InTransaction, session, CriteriaOperator.Parse(string.Format("ARMatchedData.Id = '{0}'", item.MatchedData.Id)));
                        // ToList loads the matching rows once, so the loop runs over a fixed set
                        // while each row is changed and relinked.
                        foreach (var wtaxmatchedData in wtaxreceiptMatchedData.ToList())
                        {
                            var taxAmount = wtaxmatchedData.WTaxAmount;
                            var taxAmountLocal = AdjustmentHelper.RoundUp(wtaxmatchedData.WTaxAmount * receipt.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            wtaxmatchedData.PaymentLocal = AdjustmentHelper.RoundUp(wtaxmatchedData.Payment * receipt.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            wtaxmatchedData.WTaxAmountLocal = taxAmountLocal;


                            var detail2 = new ReceiptDetail(session)
                            {
                                Amount = -taxAmount,
                                AmountLocal = -taxAmountLocal,
                                SubAmount = -taxAmount,
                                SubAmountLocal = -taxAmountLocal,
                                CostCentre = receipt.CostCentre,
                                Department = receipt.Department,
                                Description = receipt.Description,
                                DetailDescriptionHolder = receipt.Description,
                                GLAccount = wtaxmatchedData.PayForWTaxCode.CreditableAccount,
                                IsTaxInclusive = false,
                                ItemTypeCode = string.Empty,
                                NetAmount = -taxAmount,
                                NetAmountLocal = -taxAmountLocal,
                                Pos = counter,
                                Project = receipt.Project,
                                ReferenceNo = receipt.ReferenceNo,
                                TaxAmount = 0,
                                TaxAmountLocal = 0,
                                Note = receipt.Notes,
                                TaxCode = null,
                                TaxRate = 0,
                            };

                            detail2.Id = Guid.NewGuid();
                            receipt.Details.Add(detail2);
                            // Assigning ReceiptDetail moves the stored row onto the new line,
                            // replacing any earlier link.
                            wtaxmatchedData.ReceiptDetail = detail2;

                            counter++;
                            createdWHTTotal += taxAmount;
                            createdLocalWHTTotal += taxAmountLocal;
                        }
                    }


                    // The withholding VAT pass mirrors the tax pass. It uses saved copies under
                    // useQSyncFunc and otherwise reloads rows for the same matched-data Id, and
                    // each row becomes one negative line.
                    List<ARMatchedDataByWVat> filteredlist2 = new List<ARMatchedDataByWVat>();
                    if (aRMatchedDataByWVats.Count > 0)
                        filteredlist2 = aRMatchedDataByWVats.Where(a => a.ARMatchedData.Id == matchedId).ToList();
                    if (useQSyncFunc && filteredlist2.Count > 0)
                    {
                        foreach (ARMatchedDataByWVat vat in filteredlist2)
                        {
                            var taxAmount = vat.WVatAmount;
                            var taxAmountLocal = AdjustmentHelper.RoundUp(vat.WVatAmount * receipt.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            vat.PaymentLocal = AdjustmentHelper.RoundUp(vat.Payment * receipt.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            vat.WVatAmountLocal = taxAmountLocal;


                            var detail3 = new ReceiptDetail(session)
                            {
                                Amount = -taxAmount,
                                AmountLocal = -taxAmountLocal,
                                SubAmount = -taxAmount,
                                SubAmountLocal = -taxAmountLocal,
                                CostCentre = receipt.CostCentre,
                                Department = receipt.Department,
                                Description = receipt.Description,
                                DetailDescriptionHolder = receipt.Description,
                                GLAccount = vat.PayForWVatCode.CreditableAccount,
                                IsTaxInclusive = false,
                                ItemTypeCode = string.Empty,
                                NetAmount = -taxAmount,
                                NetAmountLocal = -taxAmountLocal,
                                Pos = counter,
                                Project = receipt.Project,
                                ReferenceNo = receipt.ReferenceNo,
                                TaxAmount = 0,
                                TaxAmountLocal = 0,
                                Note = receipt.Notes,
                                TaxCode = null,
                                TaxRate = 0,
                            };

                            detail3.Id = Guid.NewGuid();
                            receipt.Details.Add(detail3);
                            vat.ReceiptDetail = detail3;

                            counter++;
                            createdVatTotal += taxAmount;
                            createdLocalVatTotal += taxAmountLocal;
                        }
                    }
                    else
                    {
                        // The criteria embeds the matched-data Id as a quoted string, the same
                        // form as the tax query above, and it also sees uncommitted rows in this
                        // session.
                        var vatreceiptMatchedData = new XPCollection<ARMatchedDataByWVat>(PersistentCriteriaEvaluationBehavior.InTransaction, session, CriteriaOperator.Parse(string.Format("ARMatchedData.Id = '{0}'", item.MatchedData.Id)));
                        foreach (var vatmatchedData in vatreceiptMatchedData.ToList())
                        {
                            var taxAmount = vatmatchedData.WVatAmount;
                            var taxAmountLocal = AdjustmentHelper.RoundUp(vatmatchedData.WVatAmount * receipt.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            vatmatchedData.PaymentLocal = AdjustmentHelper.RoundUp(vatmatchedData.Payment * receipt.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            vatmatchedData.WVatAmountLocal = taxAmountLocal;


                            var detail3 = new ReceiptDetail(session)
                            {
                                Amount = -taxAmount,
                                AmountLocal = -taxAmountLocal,
                                SubAmount = -taxAmount,
                                SubAmountLocal = -taxAmountLocal,
                                CostCentre = receipt.CostCentre,
                                Department = receipt.Department,
                                Description = receipt.Description,
                                DetailDescriptionHolder = receipt.Description,
                                GLAccount = vatmatchedData.PayForWVatCode.CreditableAccount,
                                IsTaxInclusive = false,
                                ItemTypeCode = string.Empty,
                                NetAmount = -taxAmount,
                                NetAmountLocal = -taxAmountLocal,
                                Pos = counter,
                                Project = receipt.Project,
                                ReferenceNo = receipt.ReferenceNo,
                                TaxAmount = 0,
                                TaxAmountLocal = 0,
                                Note = receipt.Notes,
                                TaxCode = null,
                                TaxRate = 0,
                            };

                            detail3.Id = Guid.NewGuid();
                            receipt.Details.Add(detail3);
                            vatmatchedData.ReceiptDetail = detail3;

                            counter++;
                            createdVatTotal += taxAmount;
                            createdLocalVatTotal += taxAmountLocal;
                        }
                    }


                }
                // The withholding lines are negative. Adding the same totals back onto the debtor
                // line raises it to the gross amount settled. Example: 1,000 cash with 20 withheld
                // leaves the debtor line at 1,020, and the tax line at -20.
                detail.Amount += createdWHTTotal + createdVatTotal;
                detail.AmountLocal += createdLocalWHTTotal + createdLocalVatTotal;
                detail.SubAmount += createdWHTTotal + createdVatTotal;
                detail.SubAmountLocal += createdLocalWHTTotal + createdLocalVatTotal;
                detail.NetAmount += createdWHTTotal + createdVatTotal;
                detail.NetAmountLocal += createdLocalWHTTotal + createdLocalVatTotal;

            }


            // Outside the PH case, or for a receipt that is not an ARReceipt, the receipt keeps
            // just the single debtor line at the receipt totals.
            return receipt;
        }

        /// <summary>
        /// This mirrors PostServiceTaxARReceiptToReceipt for past receipts. The difference is that
        /// there is no fallback to the document's own tax total when the GL holds no SST for it.
        /// </summary>
        public static Receipt PostServiceTaxPastARReceiptToReceipt(PastARReceipt receipt)
        {
            // Follows the same steps as the current-receipt builder, with the same session, Pos
            // and remainder rules, but reads its knock-off items from the past receipt's ARMatch.
            Session session = receipt.Session;
            if (receipt.Debtor != null)
            {
                while (receipt.Details.Count > 0) receipt.Details[0].Delete();
                // Running this builder twice on the same past receipt therefore yields the same
                // lines and match rows, as the previous run's rows are removed here.
                var sstDetails = session.Query<SSTMatched>().Where(o => o.ReceiptDetail != null && o.ReceiptDetail.Receipt == receipt).ToList();
                session.Delete(sstDetails);
            }

            decimal itemAmt, itemAmtLocal, subtotal = 0, tsubtotalLocal = 0;
            int seq = 1;

            // Same selection as the current-receipt builder: the first active SST code with a
            // positive rate. Its rate, GL account and code all come from that single row.
            var svcTax = session.Query<TaxCodes>().Where(o => (int)o.TaxDescription == (int)Common.TaxDescription.SVT && o.IsActive && o.TaxRate > 0).FirstOrDefault();

            foreach (var item in receipt.ARMatch.KnockoffItems.Where(o => o.Match))
            {
                if ((!(item.PayFor.Doc is IServiceTaxAccountDoc)) || (!((IServiceTaxAccountDoc)item.PayFor.Doc).HasServiceTax()))
                    continue;

                var payforAmount = item.PayFor.Amount;
                var payforServiceTaxAmount = (item.PayFor.Doc as IServiceTaxAccountDoc).TotalServiceAmount;
                var payforServiceTaxLocalAmount = 0m;
                // As in the current-receipt builder, a past-document type replaces the service
                // total with its local net total as the taxable base.
                var taxableDoc = item.PayFor.Doc as ITaxableAccountPastDoc;
                if (taxableDoc != null)
                    payforServiceTaxAmount = taxableDoc.NetTotalAmountLocal; //VAT

                var otherMatchedSSTList = session.Query<SSTMatched>().Where(o => (o.Invoice.Id == item.PayFor.KnockoffRefId && o.ARDN == null) || (o.ARDN.Id == item.PayFor.KnockoffRefId && o.Invoice == null)).ToList<SSTMatched>();
                foreach (SSTMatched sstMatch in otherMatchedSSTList)
                {
                    if (sstMatch.IsDeleted == false && sstMatch.ReceiptDetail != null) //SST Receipt
                    {
                        itemAmtLocal = sstMatch.ReceiptDetail.NetAmount;
                        payforServiceTaxLocalAmount += itemAmtLocal;
                    }
                    else if (sstMatch.IsDeleted == false && (sstMatch.ARCN != null || sstMatch.JournalDetail != null)) //SST Payment as a short payment
                    {
                        itemAmtLocal = sstMatch.MatchPayment;
                        payforServiceTaxLocalAmount += itemAmtLocal;
                    }
                }

                // The branches differ only in whether TotalPaid fills in for an empty matched
                // total after or before that total is taken off the taxable base. Both take
                // TotalPaid off the outstanding amount.
                if (payforServiceTaxAmount != payforAmount)
                {
                    payforServiceTaxAmount -= payforServiceTaxLocalAmount;
                    if (payforServiceTaxLocalAmount == 0 && item.TotalPaid != 0)
                        payforServiceTaxLocalAmount = item.TotalPaid;
                    payforAmount -= item.TotalPaid;
                }
                else
                {
                    if (payforServiceTaxLocalAmount == 0 && item.TotalPaid != 0)
                        payforServiceTaxLocalAmount = item.TotalPaid;
                    payforServiceTaxAmount -= payforServiceTaxLocalAmount;
                    payforAmount -= item.TotalPaid;

                }


                if (payforServiceTaxAmount > 0)
                {
                    // Example: 530 taxable of 1,060 outstanding with a payment of 424 gives 530 /
                    // 1,060 × 424 = 212.00.
                    itemAmt = AdjustmentHelper.RoundUp(payforServiceTaxAmount / payforAmount * item.Payment, 2, MidpointRounding.AwayFromZero);
                    itemAmtLocal = AdjustmentHelper.RoundUp(itemAmt * receipt.CurrencyRate, 2, MidpointRounding.AwayFromZero);

                    // Example: 212.00 at a rate of 0.06 gives 212 × 0.06 / 1.06 = 12.00.
                    var svctaxamt = AdjustmentHelper.RoundUp(itemAmt * svcTax.TaxRate / (1 + svcTax.TaxRate), 2, MidpointRounding.AwayFromZero);
                    //if full payment used, the subtotal amount will take the saved value to avoid recalculation on old SST value
                    if (payforAmount == item.Payment)
                    {
                        // A sum over no GL rows is zero. So for a document with no SST postings
                        // this starts at zero, and only the matched taxes below change it.
                        decimal preSvcTaxTotalPaymentForeign = session.Query<GLTransaction>().Where(o => o.GLAccount == svcTax.GLAccount && o.DocumentId == item.PayFor.Doc.Id).Sum(o => o.CreditForeign - o.DebitForeign);
                        if (otherMatchedSSTList.Count > 0) //reduce matched amounts excluding soft delete
                        {
                            foreach (SSTMatched sstItem in otherMatchedSSTList)
                            {
                                if (!sstItem.IsDeleted)
                                    preSvcTaxTotalPaymentForeign -= sstItem.MatchTax;
                            }
                        }

                        if (preSvcTaxTotalPaymentForeign != svctaxamt)
                            svctaxamt += preSvcTaxTotalPaymentForeign - svctaxamt;
                    }

                    var postingDate = receipt.TaxDate;
                    if ((item.PayFor.Doc as ITaxDate).TaxDate > receipt.TaxDate)
                        postingDate = (item.PayFor.Doc as ITaxDate).TaxDate;

                    var receiptDetail = new ReceiptDetail(session)
                    {
                        Amount = itemAmt,
                        AmountLocal = itemAmtLocal,
                        SubAmount = itemAmt,
                        SubAmountLocal = itemAmtLocal,
                        CostCentre = receipt.CostCentre,
                        Department = receipt.Department,
                        Description = receipt.Description,
                        DetailDescriptionHolder = receipt.Description,
                        GLAccount = receipt.Debtor.GLAccount,
                        IsTaxInclusive = false,
                        ItemTypeCode = string.Empty,
                        NetAmount = itemAmt,
                        NetAmountLocal = itemAmtLocal,
                        Pos = seq,
                        Project = receipt.Project,
                        ReferenceNo = item.PayForCode,
                        TaxAmount = 0,
                        TaxAmountLocal = 0,
                        TaxExclusiveAmount = itemAmt,
                        TaxExclusiveAmountLocal = itemAmtLocal,
                        Note = receipt.Notes,
                        TaxCode = svcTax,
                        TaxRate = 0,
                        ServicePostingDate = postingDate,
                    };

                    subtotal += itemAmt;
                    tsubtotalLocal += itemAmtLocal;
                    seq++;
                    receiptDetail.Id = Guid.NewGuid();
                    receipt.Details.Add(receiptDetail);

                    Invoices invoice = null;
                    if (item.PayFor.Doc is Invoices)
                        invoice = item.PayFor.Doc as Invoices;
                    ARDN ardn = null;
                    if (item.PayFor.Doc is ARDN)
                        ardn = item.PayFor.Doc as ARDN;

                    if (receiptDetail != null)
                    {
                        var badDebtValidation = new BadDebtValidationHelper();

                        if (invoice != null)
                        {
                            string baddebtCom = badDebtValidation.GetBadDebtDocuments(session, invoice.Id, "INV");
                            if (string.IsNullOrEmpty(baddebtCom))
                            {
                                //Create SSTMatched
                                SSTMatched sstMatched = new SSTMatched(session) { ReceiptDetail = receiptDetail, Invoice = invoice, ARDN = ardn, MatchPayment = itemAmt, MatchPaymentLocal = itemAmtLocal, MatchTax = svctaxamt };
                            }
                        }
                        else if (ardn != null)
                        {
                            string baddebtCom = badDebtValidation.GetBadDebtDocuments(session, ardn.Id, "ARDN");
                            if (string.IsNullOrEmpty(baddebtCom))
                            {
                                //Create SSTMatched
                                SSTMatched sstMatched = new SSTMatched(session) { ReceiptDetail = receiptDetail, Invoice = invoice, ARDN = ardn, MatchPayment = itemAmt, MatchPaymentLocal = itemAmtLocal, MatchTax = svctaxamt };
                            }
                        }
                        else
                        {
                            //Create SSTMatched
                            SSTMatched sstMatched = new SSTMatched(session) { ReceiptDetail = receiptDetail, Invoice = invoice, ARDN = ardn, MatchPayment = itemAmt, MatchPaymentLocal = itemAmtLocal, MatchTax = svctaxamt };
                        }
                    }
                }
            }

            // Example: net 800 with no service-tax documents gives a single 800 line at Pos 1.
            // With one 300 service line, it gives a 500 line at Pos 2.
            itemAmt = receipt.NetTotalAmount - subtotal;
            itemAmtLocal = receipt.NetTotalAmountLocal - tsubtotalLocal;

            if (itemAmt != 0)
            {
                var receiptDetails = new ReceiptDetail(session)
                {
                    Amount = itemAmt,
                    AmountLocal = itemAmtLocal,
                    SubAmount = itemAmt,
                    SubAmountLocal = itemAmtLocal,
                    CostCentre = receipt.CostCentre,
                    Department = receipt.Department,
                    Description = receipt.Description,
                    DetailDescriptionHolder = receipt.Description,
                    GLAccount = receipt.Debtor.GLAccount,
                    IsTaxInclusive = false,
                    ItemTypeCode = string.Empty,
                    NetAmount = itemAmt,
                    NetAmountLocal = itemAmtLocal,
                    Pos = seq,
                    Project = receipt.Project,
                    ReferenceNo = receipt.ReferenceNo,
                    TaxAmount = 0,
                    TaxAmountLocal = 0,
                    Note = receipt.Notes,
                    TaxCode = null,
                    TaxRate = 0,
                };
                receiptDetails.Id = Guid.NewGuid();
                receipt.Details.Add(receiptDetails);
            }

            return receipt;
        }

        /// <summary>
        /// The AP counterpart of PostARReceiptToReceipt. It handles withholding tax only, and posts
        /// it against the tax code's payable account.
        /// </summary>
        public static Payment PostAPPaymentToPayment(Payment payment)
        {
            Session session = payment.Session;
            // Unsaved copies of the withholding rows of the details about to be deleted. The
            // per-item pass reads them only under useQSyncFunc.
            List<APMatchedDataByWTax> aPMatchedDataByWTaxes = new List<APMatchedDataByWTax>();
            // Currently this is only for PH country
            bool useQSyncFunc = false;
            // Same country test as the receipt builder: the stored setting, defaulting to MY, is
            // read only when GlobalData has no country code.
            if (GlobalData.CountryCode == null)
            {
                if (SystemData.GetSystemData<string>(session, nameof(GlobalData.CountryCode), "MY") == "PH")
                    useQSyncFunc = true;
            }

            if (payment.Creditor != null)
            {
                while (payment.Details.Count > 0)
                {
                    // Copies are gathered when the global code is PH or useQSyncFunc is set. Only
                    // the useQSyncFunc path below reads them.
                    if (GlobalData.CountryCode == "PH" | useQSyncFunc)
                    {
                        var PrepareWHTPayment = session.Query<APMatchedDataByWTax>();
                        // All withholding rows of the old detail are carried, with no filter on
                        // zero amounts.
                        var PrepareWHTMatchedData = PrepareWHTPayment.Where(o => o.PaymentDetail == payment.Details[0]).ToList();
                        foreach (var args in PrepareWHTMatchedData)
                        {
                            // A copy needs APMatchedData, since that Id is the only way it is
                            // found again for a knock-off item.
                            if (args.APMatchedData != null)
                            {
                                // Every field shown is copied except PaymentDetail, which is set
                                // when a new line is made for the copy.
                                APMatchedDataByWTax apmatchedwtactobeAdded = new APMatchedDataByWTax(session)
                                {
                                    APMatchedData = args.APMatchedData,
                                    Payment = args.Payment,
                                    PaymentLocal = args.PaymentLocal,
                                    PayForWTaxCode = args.PayForWTaxCode,
                                    WTaxAmount = args.WTaxAmount,
                                    WTaxAmountLocal = args.WTaxAmountLocal,
                                    PaymentOwner = args.PaymentOwner,
                                    MatchedData = args.MatchedData,
                                    Pos = args.Pos
                                };
                                aPMatchedDataByWTaxes.Add(apmatchedwtactobeAdded);
                            }
                        }
                    }
                    // Deleting index 0 shifts the next detail down until none remain.
                    payment.Details[0].Delete();
                }
            }

            // The tax code and tax class are used only for imported-service payments.
            // taxCode.TaxClass assumes ImportedTaxCode is set whenever that flag is on.
            var taxCode = !payment.IsImportedServicePayment ? null : payment.ImportedTaxCode;
            var taxClass = !payment.IsImportedServicePayment ? TaxClass.NonApplicable : taxCode.TaxClass;
            // Pos 1 is the creditor line at the payment totals, tax totals included. It carries
            // the imported tax code on imported-service payments and no code otherwise.
            var detail = new PaymentDetail(session)
            {
                Amount = payment.TotalAmount,
                AmountLocal = payment.TotalAmountLocal,
                SubAmount = payment.SubtotalAmount,
                SubAmountLocal = payment.SubtotalAmountLocal,
                CostCentre = payment.CostCentre,
                Department = payment.Department,
                Description = payment.Description,
                DetailDescriptionHolder = payment.Description,
                GLAccount = payment.Creditor.GLAccount,
                IsTaxInclusive = false,
                ItemTypeCode = string.Empty,
                NetAmount = payment.NetTotalAmount,
                NetAmountLocal = payment.NetTotalAmountLocal,
                Pos = 1,
                Project = payment.Project,
                ReferenceNo = payment.ReferenceNo,
                Note = payment.Notes,
                TaxAmount = payment.TaxTotalAmount,
                TaxAmountLocal = payment.TaxTotalAmountLocal,
                TaxCode = taxCode,
                TaxRate = 0
            };
            detail.Id = Guid.NewGuid();
            // TaxClass is written only for imported-service payments. Other creditor lines keep
            // whatever PaymentDetail sets by default.
            if (payment.IsImportedServicePayment)
                detail.TaxClass = taxClass;
            payment.Details.Add(detail);

            // Reads as (module-and-PH | useQSyncFunc) && payment is APPayment, the same as in the
            // receipt case.
            if ((SysaVelModuleHelper.IsModuleEnabled(ModuleValue2.TAXSST, ModuleType.SST) && GlobalData.CountryCode == "PH") | useQSyncFunc && payment is APPayment)
            {
                // Totals of the withholding lines created, in foreign and local currency, added
                // back onto the creditor line at the end. There is no VAT pass on this side.
                decimal createdWHTTotal = 0;
                decimal createdLocalWHTTotal = 0;
                // Withholding lines are numbered from 2 across all items in one sequence.
                int counter = 2;

                // Only knock-off items with a positive Payment are visited.
                var knockOffitems = (payment as APPayment).APMatch.KnockoffItems.Where(o => o.Payment > 0).ToList();
                foreach (KnockoffDetailItem item in knockOffitems)
                {
                    var matchedId = item.MatchedData.Id;
                    List<APMatchedDataByWTax> filteredlist = new List<APMatchedDataByWTax>();
                    if (aPMatchedDataByWTaxes.Count > 0)
                        filteredlist = aPMatchedDataByWTaxes.Where(a => a.APMatchedData.Id == matchedId).ToList();
                    // Saved copies are used when useQSyncFunc is set and this item has any.
                    // Otherwise the stored rows for its matched data are reloaded from the
                    // transaction.
                    if (useQSyncFunc && filteredlist.Count > 0)
                    {
                        foreach (APMatchedDataByWTax tax in filteredlist)
                        {
                            var taxAmount = tax.WTaxAmount;
                            var taxAmountLocal = AdjustmentHelper.RoundUp(tax.WTaxAmount * payment.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            tax.PaymentLocal = AdjustmentHelper.RoundUp(tax.Payment * payment.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            tax.WTaxAmountLocal = taxAmountLocal;


                            // Each row yields one negative line posted to the withholding code's
                            // payable account, where the receipt side uses the creditable account.
                            var detail2 = new PaymentDetail(session)
                            {
                                Amount = -taxAmount,
                                AmountLocal = -taxAmountLocal,
                                SubAmount = -taxAmount,
                                SubAmountLocal = -taxAmountLocal,
                                CostCentre = payment.CostCentre,
                                Department = payment.Department,
                                Description = payment.Description,
                                DetailDescriptionHolder = payment.Description,
                                GLAccount = tax.PayForWTaxCode.PayableAccount,
                                IsTaxInclusive = false,
                                ItemTypeCode = string.Empty,
                                NetAmount = -taxAmount,
                                NetAmountLocal = -taxAmountLocal,
                                Pos = counter,
                                Project = payment.Project,
                                ReferenceNo = payment.ReferenceNo,
                                TaxAmount = 0,
                                TaxAmountLocal = 0,
                                Note = payment.Notes,
                                TaxCode = null,
                                TaxRate = 0,
                            };

                            detail2.Id = Guid.NewGuid();
                            payment.Details.Add(detail2);
                            // The copy gets its PaymentDetail only now, which ties it to the line
                            // just made.
                            tax.PaymentDetail = detail2;

                            counter++;
                            createdWHTTotal += taxAmount;
                            createdLocalWHTTotal += taxAmountLocal;

                        }
                    }
                    else
                    {


                        // Reloads the stored rows for this matched data, including changes not yet
                        // committed in the session. ToList below fixes the set before each row is
                        // relinked.
                        var wtaxreceiptMatchedData = new XPCollection<APMatchedDataByWTax>(PersistentCriteriaEvaluationBehavior.InTransaction, session, CriteriaOperator.Parse(string.Format("APMatchedData.Id = '{0}'", item.MatchedData.Id)));
                        foreach (var wtaxmatchedData in wtaxreceiptMatchedData.ToList())
                        {
                            var taxAmount = wtaxmatchedData.WTaxAmount;
                            var taxAmountLocal = AdjustmentHelper.RoundUp(wtaxmatchedData.WTaxAmount * payment.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            wtaxmatchedData.PaymentLocal = AdjustmentHelper.RoundUp(wtaxmatchedData.Payment * payment.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                            wtaxmatchedData.WTaxAmountLocal = taxAmountLocal;


                            var detail2 = new PaymentDetail(session)
                            {
                                Amount = -taxAmount,
                                AmountLocal = -taxAmountLocal,
                                SubAmount = -taxAmount,
                                SubAmountLocal = -taxAmountLocal,
                                CostCentre = payment.CostCentre,
                                Department = payment.Department,
                                Description = payment.Description,
                                DetailDescriptionHolder = payment.Description,
                                GLAccount = wtaxmatchedData.PayForWTaxCode.PayableAccount,
                                IsTaxInclusive = false,
                                ItemTypeCode = string.Empty,
                                NetAmount = -taxAmount,
                                NetAmountLocal = -taxAmountLocal,
                                Pos = counter,
                                Project = payment.Project,
                                ReferenceNo = payment.ReferenceNo,
                                TaxAmount = 0,
                                TaxAmountLocal = 0,
                                Note = payment.Notes,
                                TaxCode = null,
                                TaxRate = 0,
                            };

                            detail2.Id = Guid.NewGuid();
                            payment.Details.Add(detail2);
                            // Assigning PaymentDetail moves the stored row onto the new line,
                            // replacing any earlier link.
                            wtaxmatchedData.PaymentDetail = detail2;

                            counter++;
                            createdWHTTotal += taxAmount;
                            createdLocalWHTTotal += taxAmountLocal;
                        }
                    }
                }
                // The negative withholding totals are added back, so the creditor line carries the
                // gross amount settled.
                detail.Amount += createdWHTTotal;
                detail.AmountLocal += createdLocalWHTTotal;
                detail.SubAmount += createdWHTTotal;
                detail.SubAmountLocal += createdLocalWHTTotal;
                detail.NetAmount += createdWHTTotal;
                detail.NetAmountLocal += createdLocalWHTTotal;
            }
            // Outside the PH case, or for a payment that is not an APPayment, only the single
            // creditor line remains.
            return payment;
        }

        /// <summary>
        /// Creates or refreshes the AR invoice that has the same Id as the sales invoice, then
        /// posts it to the GL. On a repost, the old details are deleted and rebuilt.
        /// </summary>
        public static Invoices PostSalesInvoiceToInvoice(SalesInvoices salesInvoice)
        {
            // Throws a user-facing SelectCustomer message before anything is changed when no
            // debtor is set.
            ValidateDebtorAccount(salesInvoice);

            var session = salesInvoice.Session;
            // The invoice is keyed by the sales invoice's Id, which is how the same invoice is
            // found and refreshed on a repost.
            var invoiceId = salesInvoice.Id;
            // The source document needs a key before the invoice can reuse it as its own.
            if (invoiceId == Guid.Empty)
            {
                invoiceId = Guid.NewGuid();
                session.SetKeyValue(salesInvoice, invoiceId);
            }

            // QueryInTransaction also finds objects created or changed in this session but not yet
            // saved. It filters on salesInvoice.Id, which SetKeyValue has just filled in when it
            // was empty.
            var invoice = session.QueryInTransaction<Invoices>().SingleOrDefault(o => o.Id == salesInvoice.Id);
            if (invoice == null)
            {
                invoice = new Invoices(session);
                // A new invoice takes the same key as its source.
                session.SetKeyValue(invoice, invoiceId);
            }
            else
            {
                // Knock-off values are read before the details change. Presumably this lets
                // existing matches survive the rebuild.
                invoice.ReadKnockoffObjectValues();
                // On a repost the whole details collection is deleted in one call, not one line at
                // a time as in the other postings.
                session.Delete(invoice.Details);
            }
            // Bundled lines are left out. Only top-level or unbundled lines post.
            var details = salesInvoice.SalesInvoiceDetailsCollection.Where(o => !o.IsBundled.HasValue || !o.IsBundled.Value).ToArray();

            // Lines with any withholding code are grouped apart from plain taxable lines. Lines
            // claimed from delivery orders join the taxable group.
            var wTaxWithoutWVatItems = details.Where(o => o.WTaxCode != null || o.WVatCode != null);
            // Fetch All taxable items and merge
            var taxableItems = details.Where(o => o.WTaxCode == null && o.WVatCode == null).ToList<IVatATCAccountDetailItem>();
            // Items claimed from delivery orders are appended to the taxable group. ToList above
            // makes the group a list so they can be added.
            List<IVatATCAccountDetailItem> claimTaxableItems = InventoryHelper.ClaimTaxItemsTransferredFromDO(salesInvoice);
            taxableItems.AddRange(claimTaxableItems);

            // Grouped posting lines from both groups. Taxable groups are added first, then
            // withholding groups, which sets the order of the invoice details.
            var arItems = new List<IAccountDetailItem>();

            arItems.AddRange(GroupPostingHelper.GroupwithATCTaxableDetailItems(null, taxableItems));
            arItems.AddRange(GroupPostingHelper.GroupwithATCWTaxWithWVatDetailItems(null, wTaxWithoutWVatItems));
            foreach (var arItem in arItems)
            {
                // Each grouped item becomes one invoice detail. CopyItemValues fills it from the
                // item's public properties by name, and then the description holder, a fresh Id
                // and the ATC code are set.
                var invoiceDetail = new InvoiceDetails(session) { Invoice = invoice };
                invoiceDetail.CopyItemValues(arItem);
                invoiceDetail.DetailDescriptionHolder = arItem.Description;
                invoiceDetail.Id = Guid.NewGuid();
                // The cast assumes every grouped item implements IVatATCAccountDetailItem.
                // Otherwise it throws.
                invoiceDetail.ATCCode = ((IVatATCAccountDetailItem)arItem).ATCCode;
                invoice.Details.Add(invoiceDetail);
            }
            // Document values are copied after the details are built. DocCode, FromDocType and the
            // other fields set after it override the copied values.
            invoice.CopyDocValues(salesInvoice);
            invoice.DocCode = salesInvoice.SalesInvoiceCode;
            invoice.InvoiceTo = salesInvoice.DebtorName;
            invoice.FromDocType = "SINV";
            invoice.FromDoc = salesInvoice.Id;
            invoice.Description = salesInvoice.Title;

            // Posting comes last, once the details and header fields are all in place. Every
            // posting method here passes true.
            GLPostingHelper.PostDocToGL(session, invoice, true);

            return invoice;
        }

        /// <summary>
        /// Builds or refreshes the AR invoice keyed by the cash sale's Id and posts it to the GL.
        /// Unlike the sales-invoice posting, all unbundled lines go through a single withholding
        /// grouping with no delivery-order claims, and old details are deleted one at a time.
        /// </summary>
        public static Invoices PostCashSalesToInvoice(CashSales cashSales)
        {
            ValidateDebtorAccount(cashSales);

            var session = cashSales.Session;
            var invoiceId = cashSales.Id;
            if (invoiceId == Guid.Empty)
            {
                invoiceId = Guid.NewGuid();
                session.SetKeyValue(cashSales, invoiceId);
            }

            ValidateDebtorAccount(cashSales);
            var invoice = session.QueryInTransaction<Invoices>().SingleOrDefault(o => o.Id == cashSales.Id);
            if (invoice == null)
            {
                invoice = new Invoices(session);
                session.SetKeyValue(invoice, invoiceId);
            }
            else
            {
                // Knock-off values are read before the old details are removed, as in the
                // sales-invoice posting.
                invoice.ReadKnockoffObjectValues();
                while (invoice.Details.Count > 0) invoice.Details[0].Delete();
            }
            var details = cashSales.CashSalesDetailsCollection.Where(o => !o.IsBundled.HasValue || !o.IsBundled.Value);
            var arItems = GroupPostingHelper.GroupwithATCWTaxWithWVatDetailItems(null, details);
            foreach (var cashSalesDetail in arItems)
            {
                var invoiceDetail = new InvoiceDetails(session) { Invoice = invoice };
                invoiceDetail.CopyItemValues(cashSalesDetail);
                invoiceDetail.DetailDescriptionHolder = cashSalesDetail.Description;
                invoiceDetail.Id = Guid.NewGuid();
                invoiceDetail.ATCCode = ((IVatATCAccountDetailItem)cashSalesDetail).ATCCode;
                invoice.Details.Add(invoiceDetail);
            }
            // Header values are copied after the details. The code, recipient, source type, source
            // Id and title set next replace whatever the copy brought across.
            invoice.CopyDocValues(cashSales);
            invoice.DocCode = cashSales.CashSalesCode;
            invoice.InvoiceTo = cashSales.DebtorName;
            // CS records the source type, and FromDoc keeps the cash sale's Id.
            invoice.FromDocType = "CS";
            invoice.FromDoc = cashSales.Id;
            invoice.Description = cashSales.Title;

            GLPostingHelper.PostDocToGL(session, invoice, true);

            return invoice;
        }

        /// <summary>
        /// Builds or refreshes the AR credit note keyed by the sales credit note's Id and posts it.
        /// Unlike the invoice and debit note postings, it does not read knock-off values before
        /// deleting the old details, and it sets no ATC code on the new ones.
        /// </summary>
        public static ARCN PostSalesCNToARCN(SalesCN salesCN)
        {
            ValidateDebtorAccount(salesCN);

            var session = salesCN.Session;
            var aRCN = session.QueryInTransaction<ARCN>().Where(o => o.Id == salesCN.Id).SingleOrDefault();
            if (aRCN == null)
            {
                aRCN = new ARCN(session);
                // Here the source Id is filled in through the property rather than SetKeyValue,
                // and the credit note then takes the same value.
                if (salesCN.Id == Guid.Empty)
                    salesCN.Id = Guid.NewGuid();

                aRCN.Id = salesCN.Id;
            }
            else
            {
                while (aRCN.Details.Count > 0) aRCN.Details[0].Delete();
            }

            // The test IsBundled == false || IsBundled == null keeps the same lines as the
            // HasValue test used elsewhere: those that are false or unset.
            var arItems = GroupPostingHelper.GroupWTaxDetailItems(null, salesCN.SalesCNDetailsCollection.Where(o => o.IsBundled == false || o.IsBundled == null));
            foreach (var arItem in arItems)
            {
                var aRCNDetail = new ARCNDetails(session) { ARCN = aRCN };
                aRCNDetail.CopyItemValues(arItem);
                aRCNDetail.DetailDescriptionHolder = arItem.Description;
                aRCNDetail.Id = Guid.NewGuid();
                aRCN.Details.Add(aRCNDetail);
            }
            aRCN.CopyDocValues(salesCN);
            aRCN.DocCode = salesCN.CNCode;
            aRCN.CNTo = salesCN.DebtorName;
            aRCN.FromDocType = "SCN";
            aRCN.FromDoc = salesCN.Id;
            aRCN.Description = salesCN.Title;

            GLPostingHelper.PostDocToGL(session, aRCN, true);

            return aRCN;
        }

        /// <summary>
        /// Builds or refreshes the AR debit note keyed by the sales debit note's Id, links it to
        /// the AR invoice of the referenced sales invoice, and posts it.
        /// </summary>
        public static ARDN PostSalesDNToARDN(SalesDN salesDN)
        {
            ValidateDebtorAccount(salesDN);

            var session = salesDN.Session;
            var aRDN = session.QueryInTransaction<ARDN>().Where(o => o.Id == salesDN.Id).SingleOrDefault();
            if (aRDN == null)
            {
                aRDN = new ARDN(session);
                if (salesDN.Id == Guid.Empty)
                    salesDN.Id = Guid.NewGuid();

                aRDN.Id = salesDN.Id;
            }
            else
            {
                aRDN.ReadKnockoffObjectValues();
                while (aRDN.Details.Count > 0) aRDN.Details[0].Delete();
            }

            // The ATC-aware withholding grouping is used here, so each detail gets an ATC code
            // below.
            var arItems = GroupPostingHelper.GroupwithATCWTaxDetailItems(null, salesDN.SalesDNDetailsCollection.Where(o => o.IsBundled == false || o.IsBundled == null));
            foreach (var arItem in arItems)
            {
                var aRDNDetail = new ARDNDetails(session) { ARDN = aRDN };
                aRDNDetail.CopyItemValues(arItem);
                aRDNDetail.DetailDescriptionHolder = arItem.Description;
                aRDNDetail.Id = Guid.NewGuid();
                aRDNDetail.ATCCode = ((IVatATCAccountDetailItem)arItem).ATCCode;
                aRDN.Details.Add(aRDNDetail);
            }
            aRDN.CopyDocValues(salesDN);
            aRDN.DocCode = salesDN.DNCode;
            aRDN.DNTo = salesDN.DebtorName;
            aRDN.FromDocType = "SDN";
            aRDN.FromDoc = salesDN.Id;
            if (salesDN.SalesInvoice != null)
            {
                // The invoice is reloaded in this session rather than assigned from the sales
                // document's object. Assigning that object directly fails with a foreign key
                // violation.
                aRDN.Invoice = session.QueryInTransaction<Invoices>().Where(o => o.Id == salesDN.SalesInvoice.Id).SingleOrDefault(); // Assigning Invoice object directly will throw foreign key violation error, so need to reload current session
                // This assumes an Invoices row with the sales invoice's Id exists. If it does not,
                // this line throws.
                aRDN.RefInvoice = aRDN.Invoice.DocCode;
            }
            else
            {
                // Without a sales invoice both links are cleared, so a repost also removes a link
                // set by an earlier run.
                aRDN.Invoice = null;
                aRDN.RefInvoice = null;
            }
            aRDN.Description = salesDN.Title;

            GLPostingHelper.PostDocToGL(session, aRDN, true);

            return aRDN;
        }

        /// <summary>
        /// Shared guard for the sales postings. The message is looked up by the SelectCustomer key
        /// in the active localizer.
        /// </summary>
        private static void ValidateDebtorAccount(SalesBaseObject salesBaseObject)
        {
            if (salesBaseObject.Debtor == null)
                throw new UserFriendlyException(PelriNo.Localization.MessagesLocalizer.Active.GetLocalizedString(nameof(MessageIdValue.SelectCustomer)));
        }

        /// <summary>
        /// Builds or refreshes the bill keyed by the purchase invoice's Id and posts it to the GL.
        /// It works in the session passed in rather than the invoice's own.
        /// </summary>
        public static Bills PostPurchaseInvoiceToBill(Session session, PurchaseInvoices purchaseInvoice)
        {
            ValidateCreditorAccount(purchaseInvoice);

            var bill = session.QueryInTransaction<Bills>().SingleOrDefault(o => o.Id == purchaseInvoice.Id);
            if (bill == null)
            {
                bill = new Bills(session);
                if (purchaseInvoice.Id == Guid.Empty)
                    purchaseInvoice.Id = Guid.NewGuid();

                bill.Id = purchaseInvoice.Id;
            }
            else
            {
                bill.ReadKnockoffObjectValues();
                while (bill.Details.Count > 0) bill.Details[0].Delete();
            }

            var details = purchaseInvoice.PurchaseInvoiceDetailsCollection.Where(o => o.IsBundled == false || o.IsBundled == null);
            // Purchase lines use the plain withholding grouping, and no ATC code is set on bill
            // details.
            var apItems = GroupPostingHelper.GroupWTaxDetailItems(null, details);
            foreach (var apItem in apItems)
            {
                var billDetail = new BillDetails(session) { Bill = bill };
                billDetail.CopyItemValues(apItem);
                billDetail.DetailDescriptionHolder = apItem.Description;
                billDetail.Id = Guid.NewGuid();
                bill.Details.Add(billDetail);
            }
            // CopyDocValues runs before the explicit assignments, so CreditorInvNo and the other
            // fields set next take their final values from these lines.
            bill.CopyDocValues(purchaseInvoice);
            bill.DocCode = purchaseInvoice.PurchaseInvoiceCode;
            bill.CreditorInvNo = purchaseInvoice.CreditorInvNo;
            bill.BillFrom = purchaseInvoice.CreditorName;
            bill.FromDocType = "PI";
            bill.FromDoc = purchaseInvoice.Id;
            bill.Description = purchaseInvoice.Title;

            GLPostingHelper.PostDocToGL(session, bill, true);

            return bill;
        }

        /// <summary>
        /// Builds or refreshes the bill keyed by the cash purchase's Id and posts it, following the
        /// cash-sales steps on the AP side.
        /// </summary>
        public static Bills PostCashPurchaseToBill(CashPurchases cashPurchase)
        {
            ValidateCreditorAccount(cashPurchase);

            var session = cashPurchase.Session;
            var invoiceId = cashPurchase.Id;
            if (invoiceId == Guid.Empty)
            {
                invoiceId = Guid.NewGuid();
                session.SetKeyValue(cashPurchase, invoiceId);
            }

            var bill = session.QueryInTransaction<Bills>().Where(o => o.Id == cashPurchase.Id).SingleOrDefault();
            if (bill == null)
            {
                bill = new Bills(session);
                session.SetKeyValue(bill, invoiceId);
            }
            else
            {
                bill.ReadKnockoffObjectValues();
                while (bill.Details.Count > 0) bill.Details[0].Delete();
            }

            var details = cashPurchase.CashPurchaseDetailsCollection.Where(o => !o.IsBundled.HasValue || !o.IsBundled.Value);
            var apItems = GroupPostingHelper.GroupWTaxDetailItems(null, details);
            foreach (var apItem in apItems)
            {
                var billDetail = new BillDetails(session) { Bill = bill };
                billDetail.CopyItemValues(apItem);
                billDetail.DetailDescriptionHolder = apItem.Description;
                billDetail.Id = Guid.NewGuid();
                bill.Details.Add(billDetail);
            }
            bill.CopyDocValues(cashPurchase);
            bill.DocCode = cashPurchase.CashPurchaseCode;
            bill.BillFrom = cashPurchase.CreditorName;
            // CP records the source type on the bill.
            bill.FromDocType = "CP";
            bill.FromDoc = cashPurchase.Id;
            bill.Description = cashPurchase.Title;

            GLPostingHelper.PostDocToGL(session, bill, true);

            return bill;
        }

        /// <summary>
        /// Builds or refreshes the AP credit note keyed by the purchase return's Id in the session
        /// passed in, and posts it. Old details are deleted without reading knock-off values first.
        /// </summary>
        public static APCN PostPurchaseReturnToAPCN(Session session, PurchaseReturns purchaseReturn)
        {
            ValidateCreditorAccount(purchaseReturn);

            var aPCN = session.QueryInTransaction<APCN>().Where(o => o.Id == purchaseReturn.Id).SingleOrDefault();
            if (aPCN == null)
            {
                aPCN = new APCN(session);
                if (purchaseReturn.Id == Guid.Empty)
                    purchaseReturn.Id = Guid.NewGuid();

                aPCN.Id = purchaseReturn.Id;
            }
            else
            {
                while (aPCN.Details.Count > 0) aPCN.Details[0].Delete();
            }

            var apItems = GroupPostingHelper.GroupWTaxDetailItems(null, purchaseReturn.PurchaseReturnDetailsCollection.Where(o => o.IsBundled == false || o.IsBundled == null));
            foreach (var apItem in apItems)
            {
                var aPCNDetail = new APCNDetails(session) { APCN = aPCN };
                aPCNDetail.CopyItemValues(apItem);
                aPCNDetail.DetailDescriptionHolder = apItem.Description;
                aPCNDetail.Id = Guid.NewGuid();
                aPCN.Details.Add(aPCNDetail);
            }

            aPCN.CopyDocValues(purchaseReturn);
            aPCN.DocCode = purchaseReturn.PurchaseReturnCode;
            aPCN.CNFrom = purchaseReturn.CreditorName;
            aPCN.FromDocType = "PCN";
            aPCN.FromDoc = purchaseReturn.Id;
            // The bill link is taken straight from the return's PurchaseInvoice reference.
            aPCN.Bill = purchaseReturn.PurchaseInvoice;
            aPCN.Description = purchaseReturn.Title;

            GLPostingHelper.PostDocToGL(session, aPCN, true);

            return aPCN;
        }

        /// <summary>
        /// Builds or refreshes the AP debit note keyed by the purchase debit note's Id in the
        /// session passed in, and posts it.
        /// </summary>
        public static APDN PostPurchaseDNToAPDN(Session session, PurchaseDN purchaseDN)
        {
            ValidateCreditorAccount(purchaseDN);
            // Unlike the other postings, GetObjectByKey is used here instead of a query in the
            // transaction.
            var aPDN = session.GetObjectByKey<APDN>(purchaseDN.Id);
            // GetObjectByKey gives null when no debit note has that key, and a new one is then
            // made.
            if (aPDN == null)
            {
                aPDN = new APDN(session);
                if (purchaseDN.Id == Guid.Empty)
                    purchaseDN.Id = Guid.NewGuid();

                aPDN.Id = purchaseDN.Id;
            }
            else
            {
                aPDN.ReadKnockoffObjectValues();
                while (aPDN.Details.Count > 0) aPDN.Details[0].Delete();
            }
            var apItems = GroupPostingHelper.GroupWTaxDetailItems(null, purchaseDN.PurchaseDNDetailsCollection.Where(o => o.IsBundled == false || o.IsBundled == null));
            foreach (var apItem in apItems)
            {
                var aPDNDetail = new APDNDetails(session) { APDN = aPDN };
                aPDNDetail.CopyItemValues(apItem);
                aPDNDetail.DetailDescriptionHolder = apItem.Description;
                aPDNDetail.Id = Guid.NewGuid();
                aPDN.Details.Add(aPDNDetail);
            }

            aPDN.CopyDocValues(purchaseDN);
            aPDN.DocCode = purchaseDN.DNCode;
            aPDN.DNTo = purchaseDN.CreditorName;
            aPDN.FromDocType = "PDN";
            aPDN.FromDoc = purchaseDN.Id;
            aPDN.Description = purchaseDN.Title;

            GLPostingHelper.PostDocToGL(session, aPDN, true);

            return aPDN;
        }

        /// <summary>
        /// Shared guard for the purchase postings. It throws the SelectSupplier message when no
        /// creditor is set.
        /// </summary>
        private static void ValidateCreditorAccount(PurchaseBaseObject purchaseBaseObject)
        {
            if (purchaseBaseObject.Creditor == null)
                throw new UserFriendlyException(PelriNo.Localization.MessagesLocalizer.Active.GetLocalizedString(nameof(MessageIdValue.SelectSupplier)));
        }

        /// <summary>
        /// Builds or refreshes the journal keyed by the foreign account adjustment's Id and posts
        /// it. There is no debtor or creditor check here.
        /// </summary>
        public static Journal PostForeignAccountAdjToJournal(ForeignAccountAdjustment foreignAccountAdjustment)
        {
            var session = foreignAccountAdjustment.Session;
            var journalId = foreignAccountAdjustment.Id;
            if (journalId == Guid.Empty)
            {
                journalId = Guid.NewGuid();
                session.SetKeyValue(foreignAccountAdjustment, journalId);
            }

            var journal = session.QueryInTransaction<Journal>().SingleOrDefault(o => o.Id == foreignAccountAdjustment.Id);
            if (journal == null)
            {
                journal = new Journal(session);
                session.SetKeyValue(journal, journalId);
            }
            else
            {
                // Journal details are deleted as one set, and the journal is rebuilt one-to-one
                // from the adjustment lines with no grouping.
                session.Delete(journal.Details);
            }
            // ToArray takes a fixed copy of the adjustment lines before any journal detail is
            // created.
            var foreignAccountAdjustmentDetails = foreignAccountAdjustment.Details.ToArray();

            foreach (var foreignAccountAdjustmentDetail in foreignAccountAdjustmentDetails)
            {
                var journalDetail = new JournalDetail(session) { Journal = journal };
                journalDetail.CopyItemValues(foreignAccountAdjustmentDetail);
                journalDetail.Id = Guid.NewGuid();
                journal.Details.Add(journalDetail);
            }
            journal.CopyDocValues(foreignAccountAdjustment);
            journal.DocCode = foreignAccountAdjustment.DocCode;
            // FAA marks the journal as a foreign account adjustment.
            journal.JournalEntryType = JournalEntryType.FAA;
            journal.Description = foreignAccountAdjustment.Description;

            GLPostingHelper.PostDocToGL(session, journal, true);

            return journal;
        }

        /// <summary>
        /// Copies persistent, writable, non-key members by name from one object to another. A
        /// member is copied only when both classes have it with the same type. Passing members
        /// limits the copy to those.
        /// </summary>
        public static void CopyFrom(this IXPSimpleObject targetObj, IXPSimpleObject sourceObj, IEnumerable<XPMemberInfo> members = null)
        {
            // The default member list comes from the target's class: writable, persistent, non-key
            // members. A list passed in by the caller is used as given.
            if (members == null)
                members = targetObj.ClassInfo.Members.Where(mi => !mi.IsKey && !mi.IsReadOnly && mi.IsPersistent).ToArray();

            foreach (XPMemberInfo info in members)
            {
                // Both classes are searched by name. Example: an int Qty on the target and a
                // decimal Qty on the source is skipped, and so is a member the source lacks.
                XPMemberInfo sourceInfo = sourceObj.ClassInfo.FindMember(info.Name);
                XPMemberInfo targetInfo = targetObj.ClassInfo.FindMember(info.Name);
                if ((sourceInfo != null) && (targetInfo != null) && (targetInfo.MemberType == sourceInfo.MemberType))
                {
                    if ((targetInfo != null ) && (info.MemberType == targetInfo.MemberType ))
                    {
                        object value = sourceInfo.GetValue(sourceObj);
                        targetInfo.SetValue(targetObj, value);
                    }
                }
            }
        }

        /// <summary>
        /// Copies every writable persistent member with a matching name and type from the source
        /// document. Aggregated collections are skipped so the details are not replaced. The
        /// transaction dates are then set explicitly.
        /// </summary>
        internal static void CopyDocValues(this PersistentBase doc, PersistentBase source)
        {
            foreach (var info in doc.ClassInfo.Members)
            {
                // Read-only, non-persistent and aggregated members are skipped. Keys are not
                // filtered here, but the posting methods give the target the source's Id anyway.
                if (info.IsReadOnly || !info.IsPersistent || info.IsAggregated)
                    continue;

                var sourceInfo = source.ClassInfo.FindMember(info.Name);
                // A member is copied only when the source has one with the same name and the same
                // type.
                if ((sourceInfo != null ) && (info.MemberType == sourceInfo.MemberType ))
                {
                    var value = sourceInfo.GetValue(source);
                    info.SetValue(doc, value);
                }
            }

            // Dates are set through the date interfaces after the member loop, and only when both
            // objects implement IDocDate.
            if (doc is IDocDate && source is IDocDate)
                CopyTransactionDates(doc as IDocDate, source as IDocDate);
        }

        /// <summary>
        /// The posting and tax dates are copied only when both sides expose them. DocDate is always
        /// copied.
        /// </summary>
        private static void CopyTransactionDates(IDocDate doc, IDocDate source)
        {
            if (doc is IPostingDate && source is IPostingDate)
                (doc as IPostingDate).PostingDate = (source as IPostingDate).PostingDate;
            doc.DocDate = source.DocDate;
            if (doc is ITaxDate && source is ITaxDate)
                (doc as ITaxDate).TaxDate = (source as ITaxDate).TaxDate;
        }

        /// <summary>
        /// Copies each public property of the item to a target member with the same name, without
        /// checking types. A type mismatch fails inside SetValue.
        /// </summary>
        internal static void CopyItemValues(this PersistentBase doc, IAccountDetailItem detailItem)
        {
            // Properties come from the item's runtime type, so a grouped item can supply more than
            // IAccountDetailItem declares.
            var props = detailItem.GetType().GetProperties();
            foreach (PropertyInfo prop in props)
            {
                var sourceValue = prop.GetValue(detailItem, null);
                // Properties with no target member of the same name are skipped, although every
                // getter is still called first.
                var targetInfo = doc.ClassInfo.FindMember(prop.Name);
                if (targetInfo != null)
                    targetInfo.SetValue(doc, sourceValue);
            }
        }

        /// <summary>
        /// Joins the distinct, non-empty line descriptions with ", " and cuts the result to
        /// stringSize characters. Example: "A", "B", "A" gives "A, B".
        /// </summary>
        internal static string GetDocDescription(IEnumerable<ITaxableAccountDetailItem> details, int stringSize = 100)
        {
            // Distinct keeps the first occurrence of each text, so the order of the details
            // decides the order in the result.
            var descriptionItem = details.Where(o => !string.IsNullOrEmpty(o.Description)).Select(o => o.Description).Distinct();
            string description = string.Join(", ", descriptionItem);
            // Example: with stringSize 5, "Alpha, Beta" becomes "Alpha". No details gives an empty
            // string.
            if (description.Length > stringSize)
                description = description.Substring(0, stringSize);
            return description;
        }
    }
}
