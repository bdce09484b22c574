/*
 * Turns the tax on one taxable detail line of an accounting document into general-ledger lines
 * (GLTransaction objects) created in the caller's XPO Session. CreateTaxPosting reads the line's
 * tax code and picks one posting scheme: paired input/output lines, paired self-billed lines,
 * deferred service-tax lines matched against invoices, lines split across child tax codes, or
 * ordinary tax lines. Most schemes first build TaxPostingInfo records (account, foreign and local
 * amounts, currency, optional date and reference), then turn each record into a GLTransaction
 * through CreateGLTransaction, which copies document and line fields and picks the debit/credit
 * side. No method here commits the session. CreateSTIGLTransactions is a separate public entry
 * point that caps the tax in a gross amount at the tax code's maximum and posts any excess to a
 * second account.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.BO;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Posting;
using PelriNo.Common;
using PelriNo.Exceptions;
using PelriNo.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Holds no state of its own; every method works only from its arguments and from queries
    /// against the given Session.
    /// </summary>
    public static class TaxPostingHelper
    {
        /// <summary>
        /// One GL line waiting to be built: which account, how much in transaction currency
        /// (Amount) and local currency (AmountLocal), and at what rate; the sign is passed straight
        /// to ApplyAmount, so paired records with opposite signs cancel in sum.
        /// </summary>
        class TaxPostingInfo
        {
            public TaxCodes TaxCode { get; set; }
            public GLAccount PostingAccount { get; set; }
            public decimal Amount { get; set; }
            public decimal AmountLocal { get; set; }
            public decimal CurrencyRate { get; set; }
            public Currencies Currency { get; set; }
            /// <summary>
            /// Filled only by the journal matching path; when set and the document is a Journal,
            /// CreateGLTransaction uses it as the posting date.
            /// </summary>
            public DateTime? ServicePostingDate { get; set; }
            /// <summary>
            /// Filled only by the journal matching path; when not empty and the document is a
            /// Journal, it replaces the GL line's ReferenceNo.
            /// </summary>
            public string ReferenceNo { get; set; }

        }
        /// <summary>
        /// Picks the first matching branch, so order matters: an SVTD code on a document that is
        /// neither a receipt nor a journal falls through to the CO test and then to the ordinary
        /// path. Always returns a list, possibly empty, never null.
        /// </summary>
        public static IEnumerable<GLTransaction> CreateTaxPosting(Session session, IAccountDoc doc, ITaxableAccountDetailItem item)
        {
            List<GLTransaction> glTranList = new List<GLTransaction>();
            TaxCodes taxCode = item.TaxCode;
            // A line with no tax code posts nothing; callers get an empty list.
            if (taxCode == null)
                return glTranList;

            // Covers ATMSSchemePurchase and ImportedServices classes and the TXJS description;
            // these post from the item's SubAmount through linked input/output codes rather than
            // from the item's own tax amount.
            if (taxCode.TaxClass == TaxClass.ATMSSchemePurchase || taxCode.TaxClass == TaxClass.ImportedServices || taxCode.TaxDescription == TaxDescription.TXJS)
            {
                // This test reads the item's TaxClass, not the tax code's. An imported-service
                // line on a document that implements IImportedService but is not yet marked posted
                // produces nothing; documents without that interface go on to post.
                if(item.TaxClass == TaxClass.ImportedServices)
                {
                    if (doc is IImportedService && (doc as IImportedService).IsImportedServicePosted == false)
                        return glTranList;
                }    

                // Input line first, then output line; each helper checks its own preconditions
                // (zero item tax, linked code present) and returns null when they are not met, and
                // the result is added as returned.
                glTranList.Add(CreateATMSInputTaxGLTransaction(session, doc, item));
                glTranList.Add(CreateATMSOutputTaxGLTransaction(session, doc, item));
            }
            else if (taxCode.TaxDescription == TaxDescription.IMSVT)
            {
                // Self-billed pair: the input helper flips the side and the output helper keeps
                // the document's side, so the two lines carry the same amount on opposite sides.
                glTranList.Add(CreateSelfBilledInputTaxGLTransaction(session, doc, item));
                glTranList.Add(CreateSelfBilledOutputTaxGLTransaction(session, doc, item));
            }
            else if (taxCode.TaxDescription == TaxDescription.SVTD && (doc is BO.AR.ARReceipt || item.Doc is BO.GL.Journal))
            {
                var taxPosting = CreateServiceDeferredTaxGLTransaction(session, doc, item);
                if (taxPosting != null)
                    glTranList.AddRange(taxPosting);
            }
            else if (taxCode.TaxType.Pos == (int)Attributes.TaxType.CO)
            {
                var taxPosting = CreateConsolidatedTaxGLTransaction(session, doc, item);
                if (taxPosting != null)
                    glTranList.AddRange(taxPosting);
            }

            else if (item.TaxAmountLocal != decimal.Zero)
            {
                var taxPosting = CreateTaxGLTransaction(session, doc, item);
                if (taxPosting != null)
                    glTranList.AddRange(taxPosting);
            }
            return glTranList;
        }
        /// <summary>
        /// Runs only when the item itself carries no local tax: the tax is worked out from the
        /// matched invoice or ARDN totals instead, and each returned record becomes one GL line.
        /// </summary>
        static IEnumerable<GLTransaction> CreateServiceDeferredTaxGLTransaction(Session session, IAccountDoc doc, ITaxableAccountDetailItem item)
        {
            List<GLTransaction> glTranList = new List<GLTransaction>();
            if (item.TaxCode != null && item.TaxAmountLocal == decimal.Zero)
            {
                TaxCodes taxCode = item.TaxCode;
                // When the in-memory code is neither new nor pending save and has neither of its
                // two posting accounts, it is reloaded from the data store (the true argument
                // forces a reload) so accounts set elsewhere are picked up.
                if (!session.IsNewObject(taxCode) && !session.IsObjectToSave(item.TaxCode) && taxCode.GLAccount == null && taxCode.GLAccountServicePayment == null)
                    taxCode = session.GetObjectByKey<TaxCodes>(item.TaxCode.Id, true);
                // A zero or negative rate means there is no tax to move, so the list stays empty.
                if (taxCode != null && taxCode.TaxRate > 0)
                {
                    var taxPostingInfos = GetServiceDeferredTaxPostingInfoList(session, doc, item, taxCode);
                    foreach (var taxPostingInfo in taxPostingInfos)
                    {
                        glTranList.Add(CreateGLTransaction(session, doc, item, taxPostingInfo));
                    }
                }
            }
            return glTranList;
        }

        /// <summary>
        /// Builds the two records that move a receipt's share of deferred service tax between
        /// accounts. Journal lines go to GetJournalTaxPostingInfo; receipt lines look up their own
        /// SSTMatched row, total the rest of its invoice or ARDN group, and adjust the share on the
        /// payment that completes the group so group tax adds up exactly.
        /// </summary>
        static List<TaxPostingInfo> GetServiceDeferredTaxPostingInfoList(Session session, IAccountDoc doc, ITaxableAccountDetailItem item, TaxCodes taxCode)
        {

            BO.GL.SSTMatched sstToSave;
            List<TaxPostingInfo> taxPostingInfos = new List<TaxPostingInfo>();
            var transCurrency = doc.Currency;
            var transCurrencyRate = doc.CurrencyRate;
            // A line-level currency overrides the document's when the item implements
            // IMultiCurrency and has one set.
            if (item is IMultiCurrency && (item as IMultiCurrency).Currency != null)
            {
                transCurrency = (item as IMultiCurrency).Currency;
                transCurrencyRate = (item as IMultiCurrency).CurrencyRate;
            }
            // Journals can be matched against several invoices at once, so they get their own loop
            // and may yield several pairs.
            if (item.Doc is Journal)
            {
                GetJournalTaxPostingInfo(session, doc, item, taxCode, transCurrency, transCurrencyRate, ref taxPostingInfos);
                return taxPostingInfos;
            }

            // QueryInTransaction also sees rows created or changed in this session but not yet
            // saved; only the first match is used, and with no match the method returns an empty
            // list.
            sstToSave = session.QueryInTransaction<BO.GL.SSTMatched>().Where(o => o.ReceiptDetail.Id == item.Id || o.JournalDetail.Id == item.Id).FirstOrDefault();
            if (sstToSave != null)
            {
                // Other rows of the same group: same Invoice with no ARDN, or same ARDN with no
                // Invoice, leaving out any row tied to this item's receipt or journal detail. This
                // uses Session.Query, which reads stored rows rather than unsaved ones.
                var groupList = session.Query<BO.GL.SSTMatched>()
                                .Where(o => ((o.Invoice == sstToSave.Invoice && o.ARDN == null) || (o.ARDN == sstToSave.ARDN && o.Invoice == null)) && (o.ReceiptDetail != null && o.ReceiptDetail.Id != item.Id || o.ReceiptDetail == null) && (o.JournalDetail != null && o.JournalDetail.Id != item.Id || o.JournalDetail == null))
                                .ToList();
                decimal totNet, netAmount, totTax, taxAmount;
                totNet = totTax = default(decimal);
                decimal totalAmount, grTaxTot;
                grTaxTot = totalAmount = default(decimal);

                // grTaxTot is the tax contained in the document's gross service total: total ×
                // rate / (1 + rate). Example: total 106.00 at rate 0.06 gives 106 × 0.06 / 1.06 =
                // 6.00.
                if (sstToSave.Invoice != null)
                {
                    totalAmount = sstToSave.Invoice.TotalServiceAmount;
                    grTaxTot = AdjustmentHelper.RoundUp(totalAmount * taxCode.TaxRate / (1 + taxCode.TaxRate), 2, MidpointRounding.AwayFromZero);
                }
                else if (sstToSave.ARDN != null)
                {
                    totalAmount = sstToSave.ARDN.TotalServiceAmount;
                    grTaxTot = AdjustmentHelper.RoundUp(totalAmount * taxCode.TaxRate / (1 + taxCode.TaxRate), 2, MidpointRounding.AwayFromZero);
                }

                // Deleted rows are skipped. Receipt rows recompute tax from their NetAmount with
                // the same formula; credit-note or journal rows use the stored MatchPayment and
                // MatchTax.
                foreach (var grps in groupList)
                {
                    if (!grps.IsDeleted && grps.ReceiptDetail != null)
                    {
                        netAmount = grps.ReceiptDetail.NetAmount;
                        taxAmount = AdjustmentHelper.RoundUp(grps.ReceiptDetail.NetAmount * taxCode.TaxRate / (1 + taxCode.TaxRate), 2, MidpointRounding.AwayFromZero);
                        totNet += netAmount;
                        totTax += taxAmount;
                    }
                    else if (!grps.IsDeleted && (grps.ARCN != null || grps.JournalDetail != null))
                    {
                        netAmount = grps.MatchPayment;
                        taxAmount = grps.MatchTax;
                        totNet += netAmount;
                        totTax += taxAmount;

                    }
                }
                // The current row's MatchTax is the amount this receipt posts; it is also added to
                // totNet before the completeness test below.
                decimal mchGrsTaxAmount = sstToSave.MatchTax;
                totNet += mchGrsTaxAmount;

                // When totNet reaches the document total, this is treated as the last payment and
                // it absorbs rounding so group tax equals grTaxTot. Example: grTaxTot 6.00, other
                // rows' tax 4.01, current 2.00 → totTax 6.01, diffTax 0.01, current becomes 1.99.
                if (totNet == totalAmount)
                {
                    totTax += mchGrsTaxAmount;
                    if (grTaxTot != totTax)
                    {
                        decimal diffTax = totTax - grTaxTot;
                        mchGrsTaxAmount -= diffTax;
                    }

                }
                // Local amount uses the invoice's or ARDN's currency rate, not the receipt's, and
                // is computed from the adjusted but not yet rounded tax.
                decimal grTaxLocal = AdjustmentHelper.RoundUp(mchGrsTaxAmount * (sstToSave.Invoice != null ? sstToSave.Invoice.CurrencyRate : sstToSave.ARDN.CurrencyRate), 2, MidpointRounding.AwayFromZero);
                mchGrsTaxAmount = AdjustmentHelper.RoundUp(mchGrsTaxAmount, 2, MidpointRounding.AwayFromZero);
                // Negative amount on the tax code's GLAccount and the same positive amount on
                // GLAccountServicePayment, so the pair sums to zero.
                taxPostingInfos.Add(
                    new TaxPostingInfo()
                    {
                        TaxCode = taxCode,
                        PostingAccount = taxCode.GLAccount,
                        Amount = -mchGrsTaxAmount,
                        AmountLocal = -grTaxLocal,
                        Currency = transCurrency,
                        CurrencyRate = transCurrencyRate,
                    }
                    );
                // Offsetting record for GLAccountServicePayment; a null account here makes
                // CreateGLTransaction throw TaxCodeGLAccountNotDefinedException.
                taxPostingInfos.Add(
                new TaxPostingInfo()
                {
                    TaxCode = taxCode,
                    PostingAccount = taxCode.GLAccountServicePayment,
                    Amount = mchGrsTaxAmount,
                    AmountLocal = grTaxLocal,
                    Currency = transCurrency,
                    CurrencyRate = transCurrencyRate,
                }
                );
            }
            return taxPostingInfos;
        }

        /// <summary>
        /// Adds one record pair per SSTMatched row linked to this journal detail. Compared with the
        /// receipt path, this group does not leave out the journal's own rows, tax is derived from
        /// MatchPayment, signs are reversed, and each record carries a posting date and the matched
        /// document's code.
        /// </summary>
        static void GetJournalTaxPostingInfo(Session session, IAccountDoc doc, ITaxableAccountDetailItem item, TaxCodes taxCode, Currencies currency, decimal currencyRate, ref  List<TaxPostingInfo> list)
        {

            // Deferred query including unsaved rows; it is enumerated once, and no linked rows
            // means nothing is added.
            var sstGrpToSave = session.QueryInTransaction<BO.GL.SSTMatched>().Where(o => o.JournalDetail.Id == item.Id);
            using (var iter = sstGrpToSave.GetEnumerator())
            {
                while (iter.MoveNext())
                {
                    var matched = iter.Current;
                    // Same grouping rule as the receipt path but without the exclusion of this
                    // item's rows.
                    var groupList = session.Query<BO.GL.SSTMatched>()
                                .Where(o => ((o.Invoice == matched.Invoice && o.ARDN == null) || (o.ARDN == matched.ARDN && o.Invoice == null)))
                                .ToList();
                    decimal totNet, netAmount, totTax, taxAmount;
                    totNet = totTax = default(decimal);
                    decimal totalAmount, grTaxTot;
                    grTaxTot = totalAmount = default(decimal);

                    if (matched.Invoice != null)
                    {
                        totalAmount = matched.Invoice.TotalServiceAmount;
                        // Same gross-to-tax formula as the receipt path, on the matched invoice's
                        // total.
                        grTaxTot = AdjustmentHelper.RoundUp(totalAmount * taxCode.TaxRate / (1 + taxCode.TaxRate), 2, MidpointRounding.AwayFromZero);
                    }
                    else if (matched.ARDN != null)
                    {
                        totalAmount = matched.ARDN.TotalServiceAmount;
                        grTaxTot = AdjustmentHelper.RoundUp(totalAmount * taxCode.TaxRate / (1 + taxCode.TaxRate), 2, MidpointRounding.AwayFromZero);
                    }

                    // Same rules as the receipt loop: deleted rows ignored, receipt rows
                    // recomputed from NetAmount, credit-note and journal rows taken from stored
                    // values.
                    foreach (var grps in groupList)
                    {
                        if (!grps.IsDeleted && grps.ReceiptDetail != null)
                        {
                            netAmount = grps.ReceiptDetail.NetAmount;
                            taxAmount = AdjustmentHelper.RoundUp(grps.ReceiptDetail.NetAmount * taxCode.TaxRate / (1 + taxCode.TaxRate), 2, MidpointRounding.AwayFromZero);
                            totNet += netAmount;
                            totTax += taxAmount;
                        }
                        else if (!grps.IsDeleted && (grps.ARCN != null || grps.JournalDetail != null))
                        {
                            netAmount = grps.MatchPayment;
                            taxAmount = grps.MatchTax;
                            totNet += netAmount;
                            totTax += taxAmount;
                        }
                    }
                    // The journal's tax is extracted from its matched payment. Example:
                    // MatchPayment 53.00 at rate 0.06 gives 53 × 0.06 / 1.06 = 3.00.
                    decimal mchGrsTaxAmount = matched.MatchPayment;

                    //Payment
                    mchGrsTaxAmount = AdjustmentHelper.RoundUp(mchGrsTaxAmount * taxCode.TaxRate / (1 + taxCode.TaxRate), 2, MidpointRounding.AwayFromZero);
                    // The derived tax, not the payment, is what gets added to totNet here.
                    totNet += mchGrsTaxAmount;

                    // Same last-payment test and adjustment as the receipt path, so the group's
                    // tax lands on grTaxTot.
                    if (totNet == totalAmount)
                    {
                        totTax += mchGrsTaxAmount;
                        if (grTaxTot != totTax)
                        {
                            decimal diffTax = totTax - grTaxTot;
                            mchGrsTaxAmount -= diffTax;
                        }

                    }
                    // Converted with the matched invoice's or ARDN's rate, as in the receipt path.
                    decimal grTaxLocal = AdjustmentHelper.RoundUp(mchGrsTaxAmount * (matched.Invoice != null ? matched.Invoice.CurrencyRate : matched.ARDN.CurrencyRate), 2, MidpointRounding.AwayFromZero);

                    //Tax Date
                    var taxDate = matched.Invoice != null ? matched.Invoice.TaxDate : matched.ARDN.TaxDate;
                    // Positive amount on GLAccount here (the receipt path uses negative). The
                    // posting date is the later of the journal date and the matched document's
                    // TaxDate; the reference is the matched document's code.
                    list.Add(
                        new TaxPostingInfo()
                        {
                            TaxCode = taxCode,
                            PostingAccount = taxCode.GLAccount,
                            Amount = mchGrsTaxAmount,
                            AmountLocal = grTaxLocal,
                            Currency = currency,
                            CurrencyRate = currencyRate,
                            ServicePostingDate = doc.DocDate > taxDate ? doc.DocDate : taxDate,
                            ReferenceNo = matched.Invoice != null ? matched.Invoice.DocCode : matched.ARDN.DocCode
                        }
                        );
                    // Mirror record on GLAccountServicePayment with negated amounts, so each pair
                    // sums to zero.
                    list.Add(new TaxPostingInfo()
                    {
                        TaxCode = taxCode,
                        PostingAccount = taxCode.GLAccountServicePayment,
                        Amount = -mchGrsTaxAmount,
                        AmountLocal = -grTaxLocal,
                        Currency = currency,
                        CurrencyRate = currencyRate,
                        ServicePostingDate = doc.DocDate > taxDate ? doc.DocDate : taxDate,
                        ReferenceNo = matched.Invoice != null ? matched.Invoice.DocCode : matched.ARDN.DocCode
                    }
                    );

                }
            }
        }

        /// <summary>
        /// Splits the line's tax across the child codes of a consolidated code, one GL line per
        /// child, with the last child taking any rounding remainder. Returns null, dropping lines
        /// already built for earlier children, as soon as one child is a same-account expense code
        /// of the listed descriptions.
        /// </summary>
        static IEnumerable<GLTransaction> CreateConsolidatedTaxGLTransaction(Session session, IAccountDoc doc, ITaxableAccountDetailItem item)
        {
            List<GLTransaction> glTranList = new List<GLTransaction>();
            // Needs a non-zero local tax and at least one child link; otherwise the list is empty.
            if (item.TaxCode != null && item.TaxAmountLocal != decimal.Zero && item.TaxCode.TaxCodeChildLinksCollection.Count > 0)
            {
                decimal _totTaxAmt, _totTaxAmtLoc;
                _totTaxAmt = _totTaxAmtLoc = default(decimal);

                // Index loop so the last child can be recognised for the remainder.
                for (int i = 0; i < item.TaxCode.TaxCodeChildLinksCollection.Count; i++)
                {
                    TaxCodeChildLinks taxCtr = item.TaxCode.TaxCodeChildLinksCollection[i];
                    TaxCodes taxCode = taxCtr.TaxCode;
                    // Reload a stored child code that has no GLAccount in memory, as in the other
                    // paths.
                    if (!session.IsNewObject(taxCode) && !session.IsObjectToSave(taxCode) && taxCode.GLAccount == null)
                        taxCode = session.GetObjectByKey<TaxCodes>(taxCode.Id, true);
                    // Tax for these codes is expensed to the item's own account, so no separate
                    // tax line is made; the caller treats null as nothing to add.
                    if (taxCode != null && taxCode.PostGSTExpenseToSameAccount && (taxCode.TaxDescription == TaxDescription.BL || taxCode.TaxDescription == TaxDescription.TXN43 || taxCode.TaxDescription == TaxDescription.PT || taxCode.TaxDescription == TaxDescription.ESVT))
                        return null;

                    if (taxCode != null)
                    {
                        var taxPostingInfo = GetConsolidatedTaxPostingInfoList(doc, item, taxCode);
                        _totTaxAmt += taxPostingInfo.Amount;
                        _totTaxAmtLoc += taxPostingInfo.AmountLocal;

                        // Last child takes the difference between the line's tax and the sum of
                        // rounded shares. Example: shares summing to 9.99 against item tax 10.00
                        // give the last child +0.01; the local amount is balanced the same way.
                        if (i + 1 == item.TaxCode.TaxCodeChildLinksCollection.Count)
                        {
                            decimal diffTax = item.TaxAmount - _totTaxAmt;
                            decimal diffTaxLoc = item.TaxAmountLocal - _totTaxAmtLoc;
                            taxPostingInfo.Amount = taxPostingInfo.Amount + diffTax;
                            taxPostingInfo.AmountLocal = taxPostingInfo.AmountLocal + diffTaxLoc;
                        }
                        glTranList.Add(CreateGLTransaction(session, doc, item, taxPostingInfo));
                    }
                }
            }
            return glTranList;
        }

        static TaxPostingInfo GetConsolidatedTaxPostingInfoList(IAccountDoc doc, ITaxableAccountDetailItem item, TaxCodes taxCode)
        {
            var transCurrency = doc.Currency;
            var transCurrencyRate = doc.CurrencyRate;
            if (item is IMultiCurrency && (item as IMultiCurrency).Currency != null)
            {
                transCurrency = (item as IMultiCurrency).Currency;
                transCurrencyRate = (item as IMultiCurrency).CurrencyRate;
            }
            var taxPostingInfo =
            new TaxPostingInfo()
            {
                TaxCode = taxCode,
                PostingAccount = taxCode.GLAccount,
                Amount = AdjustmentHelper.RoundUp(taxCode.TaxRate / item.TaxRate * item.TaxAmount, 2, MidpointRounding.AwayFromZero),
                AmountLocal = AdjustmentHelper.RoundUp(taxCode.TaxRate / item.TaxRate * item.TaxAmountLocal, 2, MidpointRounding.AwayFromZero),
                Currency = transCurrency,
                CurrencyRate = transCurrencyRate
            };
            return taxPostingInfo;
        }
        /// <summary>
        /// Ordinary tax posting: needs non-zero local tax, reloads the code if its account is
        /// missing in memory, then builds one GL line per record from GetTaxPostingInfoList.
        /// </summary>
        static IEnumerable<GLTransaction> CreateTaxGLTransaction(Session session, IAccountDoc doc, ITaxableAccountDetailItem item)
        {
            List<GLTransaction> glTranList = new List<GLTransaction>();
            if (item.TaxCode != null && item.TaxAmountLocal != decimal.Zero)
            {
                TaxCodes taxCode = item.TaxCode;
                // Reload only stored, unchanged codes whose GLAccount is null, forcing a fresh
                // read.
                if (!session.IsNewObject(taxCode) && !session.IsObjectToSave(item.TaxCode) && taxCode.GLAccount == null)
                    taxCode = session.GetObjectByKey<TaxCodes>(item.TaxCode.Id, true);
                // Same-account expense codes with these descriptions post no separate tax line;
                // null is returned and the caller adds nothing.
                if (taxCode != null && taxCode.PostGSTExpenseToSameAccount && (taxCode.TaxDescription == TaxDescription.BL || taxCode.TaxDescription == TaxDescription.TXN43 || taxCode.TaxDescription == TaxDescription.PT || taxCode.TaxDescription == TaxDescription.ESVT))
                    return null;

                if (taxCode != null)
                {
                    var taxPostingInfos = GetTaxPostingInfoList(session, doc, item, taxCode);
                    foreach (var taxPostingInfo in taxPostingInfos)
                    {
                        glTranList.Add(CreateGLTransaction(session, doc, item, taxPostingInfo));
                    }
                }
            }
            return glTranList;
        }

        /// <summary>
        /// Chooses accounts and amounts for an ordinary tax line, in this order: India GST split
        /// when the item implements IIndiaGST and the code is not Other, then deferred VAT, then
        /// SVTD, then a single line on the tax code's GLAccount.
        /// </summary>
        static List<TaxPostingInfo> GetTaxPostingInfoList(Session session, IAccountDoc doc, ITaxableAccountDetailItem item, TaxCodes taxCode)
        {
            List<TaxPostingInfo> taxPostingInfos = new List<TaxPostingInfo>();

            var transCurrency = doc.Currency;
            var transCurrencyRate = doc.CurrencyRate;
            if (item is IMultiCurrency && (item as IMultiCurrency).Currency != null)
            {
                transCurrency = (item as IMultiCurrency).Currency;
                transCurrencyRate = (item as IMultiCurrency).CurrencyRate;
            }

            // IGST alone when non-zero; otherwise SGST and CGST each get a record when non-zero.
            // If all three are zero the list is empty and nothing posts.
            if (item is IIndiaGST && taxCode.TaxDescriptionIN != TaxDescriptionIN.Other)
            {
                IIndiaGST indiaGST = (IIndiaGST)item;
                if (indiaGST.IgstAmount != decimal.Zero)
                {
                    taxPostingInfos.Add(
                        new TaxPostingInfo()
                        {
                            TaxCode = taxCode,
                            PostingAccount = taxCode.IgstPostingAccount,
                            Amount = indiaGST.IgstAmount,
                            AmountLocal = indiaGST.IgstAmountLocal,
                            Currency = transCurrency,
                            CurrencyRate = transCurrencyRate
                        }
                        );
                }
                else
                {
                    if (indiaGST.SgstAmount != decimal.Zero)
                    {
                        taxPostingInfos.Add(
                        new TaxPostingInfo()
                        {
                            TaxCode = taxCode,
                            PostingAccount = taxCode.SgstPostingAccount,
                            Amount = indiaGST.SgstAmount,
                            AmountLocal = indiaGST.SgstAmountLocal,
                            Currency = transCurrency,
                            CurrencyRate = transCurrencyRate
                        }
                        );
                    }

                    if (indiaGST.CgstAmount != decimal.Zero)
                    {
                        taxPostingInfos.Add(
                        new TaxPostingInfo()
                        {
                            TaxCode = taxCode,
                            PostingAccount = taxCode.CgstPostingAccount,
                            Amount = indiaGST.CgstAmount,
                            AmountLocal = indiaGST.CgstAmountLocal,
                            Currency = transCurrency,
                            CurrencyRate = transCurrencyRate
                        }
                        );
                    }
                }
            }
            else
            {
                // Deferred VAT account: the code's own deferred account first, then the default
                // interface account for AR or AP documents, then the code's GLAccount; if all are
                // null, DeferredVATAccountNotDefined is thrown.
                if (doc is IDeferredVAT && (doc as IDeferredVAT).IsDeferredVAT == true)
                {
                    GLAccount _deferredVATAccount;
                    if (taxCode.GLAccountDeferredVat != null)
                    {
                        _deferredVATAccount = taxCode.GLAccountDeferredVat;
                    }
                    else if (doc.TransactionType == TranxType.AR)
                        _deferredVATAccount = BO.Maint.DefaultInterfaceAccounts.GetDIA(DIAType.DeferredOutputVAT, session);
                    else if (doc.TransactionType == TranxType.AP)
                        _deferredVATAccount = BO.Maint.DefaultInterfaceAccounts.GetDIA(DIAType.DeferredInputVAT, session);
                    else
                        _deferredVATAccount = taxCode.GLAccount;

                    if (_deferredVATAccount == null)
                        throw new DeferredVATAccountNotDefined();

                    taxPostingInfos.Add(
                        new TaxPostingInfo()
                        {
                            TaxCode = taxCode,
                            PostingAccount = _deferredVATAccount,
                            Amount = item.TaxAmount,
                            AmountLocal = item.TaxAmountLocal,
                            Currency = transCurrency,
                            CurrencyRate = transCurrencyRate
                        }
                        );
                }
                else
                if (taxCode.TaxDescription == TaxDescription.SVTD)
                {
                    // && binds tighter than ||, so a document posted to accounting or any
                    // IServiceTaxAccountDoc uses GLAccount; other SVTD documents use
                    // GLAccountServicePayment.
                    if (doc is IPostToAccounting && (doc as IPostToAccounting).IsPostToAccounting == true || doc is IServiceTaxAccountDoc)
                    {
                        taxPostingInfos.Add(new TaxPostingInfo()
                        {
                            TaxCode = taxCode,
                            PostingAccount = taxCode.GLAccount,
                            Amount = item.TaxAmount,
                            AmountLocal = item.TaxAmountLocal,
                            Currency = transCurrency,
                            CurrencyRate = transCurrencyRate
                        });
                    }
                    else
                    {
                        taxPostingInfos.Add(new TaxPostingInfo()
                        {
                            TaxCode = taxCode,
                            PostingAccount = taxCode.GLAccountServicePayment,
                            Amount = item.TaxAmount,
                            AmountLocal = item.TaxAmountLocal,
                            Currency = transCurrency,
                            CurrencyRate = transCurrencyRate
                        });
                    }
                }
                else
                {
                    //To maintain Currency precision in 2 after all operation
                    var taxAmount = Math.Round(item.TaxAmount, 2, MidpointRounding.AwayFromZero);
                    // Example: 12.345 becomes 12.35 and -12.345 becomes -12.35; values already at
                    // two decimals pass unchanged.
                    var taxAmountLocal = Math.Round(item.TaxAmountLocal, 2, MidpointRounding.AwayFromZero);

                    taxPostingInfos.Add(
                        new TaxPostingInfo()
                        {
                            TaxCode = taxCode,
                            PostingAccount = taxCode.GLAccount,
                            Amount = taxAmount,
                            AmountLocal = taxAmountLocal,
                            Currency = transCurrency,
                            CurrencyRate = transCurrencyRate
                        }
                        );
                }
            }
            return taxPostingInfos;
        }

        /// <summary>
        /// Builds one GL line from a record: header fields from document and item, then later
        /// overrides for description, cheque flags and posting date, then the side and amounts.
        /// Throws TaxCodeGLAccountNotDefinedException when the record has no account.
        /// </summary>
        static GLTransaction CreateGLTransaction(Session session, IAccountDoc doc, ITaxableAccountDetailItem item, TaxPostingInfo info)
        {
            if (info.PostingAccount == null)
                throw new TaxCodeGLAccountNotDefinedException(info.TaxCode.Id, info.TaxCode.TaxCode);

            // ReferenceNo falls back to the document's when the item's is blank; Ref1 holds the
            // document's reference only when it differs from the item's.
            var _glTran = new GLTransaction(session)
            {
                JournalType = doc.JournalType,
                Currency = info.Currency,
                CurrencyRate = info.CurrencyRate,
                DocumentId = doc.Id,
                TransactionDate = doc.DocDate,
                PostingDate = doc is IPostingDate ? ((IPostingDate)doc).PostingDate : doc.DocDate,
                DocumentCode = doc.DocCode,
                SourceKey = item.Id,
                Description = GLPostingHelper.GetDescription(doc, item),
                ReferenceNo = string.IsNullOrWhiteSpace(item.ReferenceNo) ? doc.ReferenceNo : item.ReferenceNo,
                Department = item.Department,
                CostCentre = item.CostCentre,
                Project = item.Project,
                TransactionType = doc.TransactionType,
                FromAccount = item.GLAccount,
                Ref1 = doc.ReferenceNo != item.ReferenceNo ? doc.ReferenceNo : string.Empty

            };

            XPClassInfo xpInfo;
            // DocType and TableType come from the item's XPO class when the item is an XPO simple
            // object, otherwise from the document's.
            if (item is DevExpress.Xpo.IXPSimpleObject)
                xpInfo = session.GetClassInfo(item);
            else
                xpInfo = session.GetClassInfo(doc);
            _glTran.DocType = xpInfo.ClassType.Name;
            _glTran.TableType = GLPostingHelper.GetTableTypeByClassInfo(xpInfo);

            //Description
            if (item is IGLPostingDescription)
                _glTran.Description = ((IGLPostingDescription)item).Description;

            if (item is IGLPostingDetailDescription)
            {
                _glTran.DetailDescription = ((IGLPostingDetailDescription)item).DetailDescription;
            }
            if (item is IPostDatedCheque)
                _glTran.IsPostDatedCheque = ((IPostDatedCheque)item).IsPostDatedCheque;

            //Bounced Cheque Posting Date
            if (item is IBouncedChequeAccountDetailItem)
            {
                // A bounced cheque posts on its bounce date and is flagged; the service-date
                // assignments below can still replace that date.
                _glTran.PostingDate = ((IBouncedChequeAccountDetailItem)item).BouncedDate;
                _glTran.IsBouncedCheque = true;
            }

            // Posting-date order: a service-tax payment item's date wins when set (not MinValue);
            // otherwise for Journal documents the stored JournalDetail date applies, then the
            // record's own ServicePostingDate overrides it.
            if (item is IServiceTaxPaymentItem && (item as IServiceTaxPaymentItem).ServicePostingDate != DateTime.MinValue)
            {
                _glTran.PostingDate = (item as IServiceTaxPaymentItem).ServicePostingDate;
            }
            else if (doc is Journal)
            {
                // Loads the journal detail by the item's key to read its stored
                // ServicePostingDate; a missing detail leaves the date unchanged.
                var deferred = session.GetObjectByKey<JournalDetail>(item.Id);
                if (deferred != null && deferred.ServicePostingDate != DateTime.MinValue)
                    _glTran.PostingDate = deferred.ServicePostingDate;
                if (info.ServicePostingDate.HasValue)
                    _glTran.PostingDate = info.ServicePostingDate.Value;
                if (!string.IsNullOrEmpty(info.ReferenceNo))
                    _glTran.ReferenceNo = info.ReferenceNo;
            }

            //DR/CR based on account
            DRCR drcr;
            // A detail line posts on the side opposite to its document; when the item is the
            // document itself (same reference) or null, the document's side is used. For
            // underlying values 0 and 1, (x + 1) % 2 swaps them.
            if (doc == item || item == null)
                drcr = doc.DRCR;
            else
                drcr = (DRCR)(((int)doc.DRCR + 1) % 2);
            //Amount
            _glTran.GLAccount = info.PostingAccount;
            // The record's amounts go to ApplyAmount with their signs, which is how the paired
            // deferred records land as opposing entries.
            _glTran.ApplyAmount(drcr, info.Amount, info.AmountLocal);

            _glTran.TaxCode = info.TaxCode;

            return _glTran;
        }

        /// <summary>
        /// Self-billed input line: needs zero item tax and a positive self-recipient rate,
        /// otherwise returns null. Amount is SubAmount × TaxRateSelfRecipient in the document's
        /// currency, not a line-level currency.
        /// </summary>
        static GLTransaction CreateSelfBilledInputTaxGLTransaction(Session session, IAccountDoc doc, ITaxableAccountDetailItem item)
        {
            if (item.TaxCode != null && item.TaxAmountLocal == decimal.Zero && item.TaxCode.TaxRateSelfRecipient > decimal.Zero)
            {
                TaxCodes taxCode = item.TaxCode;

                // Only the case that will post to the code's GLAccount needs that account;
                // same-account codes use the item's account instead.
                if (!item.TaxCode.PostGSTExpenseToSameAccount && item.TaxCode.TaxDescription == TaxDescription.IMSVT)
                    if (taxCode.GLAccount == null)
                        throw new TaxCodeGLAccountNotDefinedException(item.TaxCode.Id, item.TaxCode.TaxCode);


                XPClassInfo xpInfo = null;
                if (item is IXPSimpleObject)
                    xpInfo = session.GetClassInfo(item);
                else
                    xpInfo = session.GetClassInfo(doc);

                // Unlike CreateGLTransaction, description and reference come straight from the
                // item with no fallback to the document.
                var _glTran = new GLTransaction(session)
                {
                    JournalType = doc.JournalType,
                    Currency = doc.Currency,
                    CurrencyRate = doc.CurrencyRate,
                    DocumentId = doc.Id,
                    TransactionDate = doc.DocDate,
                    PostingDate = doc is IPostingDate ? ((IPostingDate)doc).PostingDate : doc.DocDate,
                    DocumentCode = doc.DocCode,
                    SourceKey = item.Id,
                    Description = item.Description,
                    ReferenceNo = item.ReferenceNo,
                    Department = item.Department,
                    CostCentre = item.CostCentre,
                    Project = item.Project,
                    TransactionType = doc.TransactionType,
                    DocType = xpInfo.ClassType.Name,
                    TableType = GLPostingHelper.GetTableTypeByClassInfo(xpInfo),
                    FromAccount = item.GLAccount,
                    Ref1 = doc.ReferenceNo != item.ReferenceNo ? doc.ReferenceNo : string.Empty

                };

                // Opposite side from the document, as for other detail lines.
                DRCR drcr;
                if (doc == item || item == null)
                    drcr = doc.DRCR;
                else
                    drcr = (DRCR)(((int)doc.DRCR + 1) % 2);

                //DR/CR based on account
                decimal taxAmt, taxAmtLocal;
                taxAmt = taxAmtLocal = default(decimal);

                // Same-account IMSVT codes put the tax on the item's own GL account rather than a
                // tax account.
                if (item.TaxCode.PostGSTExpenseToSameAccount && item.TaxCode.TaxDescription == TaxDescription.IMSVT)
                    _glTran.GLAccount = item.GLAccount;
                else
                    _glTran.GLAccount = item.TaxCode.GLAccount;

                // Example: SubAmount 1000.00 × 0.06 = 60.00.
                taxAmt = item.SubAmount * item.TaxCode.TaxRateSelfRecipient;
                taxAmt = AdjustmentHelper.RoundUp(taxAmt, 2, MidpointRounding.AwayFromZero);

                // Local amount comes from the rounded foreign amount: 60.00 at a rate of 4.2 gives
                // 252.00.
                taxAmtLocal = AdjustmentHelper.RoundUp(taxAmt * doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                _glTran.ApplyAmount(drcr, taxAmt, taxAmtLocal);
                if (item != null)
                {
                    _glTran.TaxCode = item.TaxCode;
                }
                return _glTran;
            }
            else
                return null;
        }

        /// <summary>
        /// Self-billed output line: same amount and conditions as the input line, posted to
        /// GLAccountSelfRecipient, which must be set or TaxCodeGLAccountNotDefinedException is
        /// thrown.
        /// </summary>
        static GLTransaction CreateSelfBilledOutputTaxGLTransaction(Session session, IAccountDoc doc, ITaxableAccountDetailItem item)
        {
            if (item.TaxCode != null && item.TaxAmountLocal == decimal.Zero && item.TaxCode.TaxRateSelfRecipient > decimal.Zero)
            {
                TaxCodes taxCode = item.TaxCode;

                if (taxCode.GLAccountSelfRecipient == null)
                    throw new TaxCodeGLAccountNotDefinedException(item.TaxCode.Id, item.TaxCode.TaxCode);

                XPClassInfo xpInfo = null;
                if (item is IXPSimpleObject)
                    xpInfo = session.GetClassInfo(item);
                else
                    xpInfo = session.GetClassInfo(doc);

                var _glTran = new GLTransaction(session)
                {
                    JournalType = doc.JournalType,
                    Currency = doc.Currency,
                    CurrencyRate = doc.CurrencyRate,
                    DocumentId = doc.Id,
                    TransactionDate = doc.DocDate,
                    PostingDate = doc is IPostingDate ? ((IPostingDate)doc).PostingDate : doc.DocDate,
                    DocumentCode = doc.DocCode,
                    SourceKey = item.Id,
                    Description = item.Description,
                    ReferenceNo = item.ReferenceNo,
                    Department = item.Department,
                    CostCentre = item.CostCentre,
                    Project = item.Project,
                    TransactionType = doc.TransactionType,
                    DocType = xpInfo.ClassType.Name,
                    TableType = GLPostingHelper.GetTableTypeByClassInfo(xpInfo),
                    FromAccount = item.GLAccount,
                    Ref1 = doc.ReferenceNo != item.ReferenceNo ? doc.ReferenceNo : string.Empty
                };

                DRCR drcr;
                // Unlike the input line, the side is not flipped, so the pair sits on opposite
                // sides for a detail item.
                drcr = doc.DRCR;

                //DR/CR based on account
                decimal taxAmt, taxAmtLocal;
                taxAmt = taxAmtLocal = default(decimal);

                _glTran.GLAccount = item.TaxCode.GLAccountSelfRecipient;

                // Same formula as the input line, so both lines carry equal amounts.
                taxAmt = item.SubAmount * item.TaxCode.TaxRateSelfRecipient;
                taxAmt = AdjustmentHelper.RoundUp(taxAmt, 2, MidpointRounding.AwayFromZero);

                taxAmtLocal = AdjustmentHelper.RoundUp(taxAmt * doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                _glTran.ApplyAmount(drcr, taxAmt, taxAmtLocal);
                if (item != null)
                {
                    _glTran.TaxCode = item.TaxCode;
                }
                return _glTran;
            }
            else
                return null;
        }

        /// <summary>
        /// Input line for codes with a linked InputTaxCode: amount is SubAmount × the input code's
        /// rate, posted to its GLAccount on the side opposite the document. Returns null when the
        /// item has tax of its own or no input code is linked.
        /// </summary>
        static GLTransaction CreateATMSInputTaxGLTransaction(Session session, IAccountDoc doc, ITaxableAccountDetailItem item)
        {
            if (item.TaxCode != null && item.TaxAmountLocal == decimal.Zero && item.TaxCode.InputTaxCode != null)
            {
                TaxCodes taxCode = item.TaxCode.InputTaxCode;
                // Reload the input code when it is stored, the item's code is not pending save,
                // and the input code lacks a GLAccount in memory.
                if (!session.IsNewObject(taxCode) && !session.IsObjectToSave(item.TaxCode) && taxCode.GLAccount == null)
                    taxCode = session.GetObjectByKey(typeof(TaxCodes), item.TaxCode.InputTaxCode.Id, true) as TaxCodes;

                XPClassInfo xpInfo = null;
                if (item is IXPSimpleObject)
                    xpInfo = session.GetClassInfo(item);
                else
                    xpInfo = session.GetClassInfo(doc);

                var _glTran = new GLTransaction(session)
                {
                    JournalType = doc.JournalType,
                    Currency = doc.Currency,
                    CurrencyRate = doc.CurrencyRate,
                    DocumentId = doc.Id,
                    TransactionDate = doc.DocDate,
                    PostingDate = doc is IPostingDate ? ((IPostingDate)doc).PostingDate : doc.DocDate,
                    DocumentCode = doc.DocCode,
                    SourceKey = item.Id,
                    Description = item.Description,
                    ReferenceNo = item.ReferenceNo,
                    Department = item.Department,
                    CostCentre = item.CostCentre,
                    Project = item.Project,
                    TransactionType = doc.TransactionType,
                    DocType = xpInfo.ClassType.Name,
                    TableType = GLPostingHelper.GetTableTypeByClassInfo(xpInfo),
                    FromAccount = item.GLAccount,
                    Ref1 = doc.ReferenceNo != item.ReferenceNo ? doc.ReferenceNo : string.Empty

                };

                DRCR drcr;
                if (doc == item || item == null)
                    drcr = doc.DRCR;
                else
                    drcr = (DRCR)(((int)doc.DRCR + 1) % 2);

                //DR/CR based on account
                decimal taxAmt, taxAmtLocal;
                taxAmt = taxAmtLocal = default(decimal);

                // Checked after the reload, so a stored account found by the reload is accepted.
                if (taxCode.GLAccount == null)
                    throw new TaxCodeGLAccountNotDefinedException(item.TaxCode.InputTaxCode.Id, item.TaxCode.InputTaxCode.TaxCode);

                _glTran.GLAccount = item.TaxCode.InputTaxCode.GLAccount;

                // Example: SubAmount 500.00 × 0.06 = 30.00; local is that rounded amount times the
                // document rate.
                taxAmt = item.SubAmount * item.TaxCode.InputTaxCode.TaxRate;
                taxAmt = AdjustmentHelper.RoundUp(taxAmt, 2, MidpointRounding.AwayFromZero);

                taxAmtLocal = AdjustmentHelper.RoundUp(taxAmt * doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                _glTran.ApplyAmount(drcr, taxAmt, taxAmtLocal);
                if (item != null)
                {
                    _glTran.TaxCode = item.TaxCode;
                }
                return _glTran;
            }
            else
                return null;
        }

        /// <summary>
        /// Output counterpart to the input line: same shape, using OutputTaxCode's rate and account
        /// and the document's own side.
        /// </summary>
        static GLTransaction CreateATMSOutputTaxGLTransaction(Session session, IAccountDoc doc, ITaxableAccountDetailItem item)
        {
            if (item.TaxCode != null && item.TaxAmountLocal == decimal.Zero && item.TaxCode.OutputTaxCode != null)
            {
                TaxCodes taxCode = item.TaxCode.OutputTaxCode;
                if (!session.IsNewObject(taxCode) && !session.IsObjectToSave(item.TaxCode) && taxCode.GLAccount == null)
                    taxCode = session.GetObjectByKey(typeof(TaxCodes), item.TaxCode.OutputTaxCode.Id, true) as TaxCodes;

                XPClassInfo xpInfo = null;
                if (item is IXPSimpleObject)
                    xpInfo = session.GetClassInfo(item);
                else
                    xpInfo = session.GetClassInfo(doc);

                var _glTran = new GLTransaction(session)
                {
                    JournalType = doc.JournalType,
                    Currency = doc.Currency,
                    CurrencyRate = doc.CurrencyRate,
                    DocumentId = doc.Id,
                    TransactionDate = doc.DocDate,
                    PostingDate = doc is IPostingDate ? ((IPostingDate)doc).PostingDate : doc.DocDate,
                    DocumentCode = doc.DocCode,
                    SourceKey = item.Id,
                    Description = item.Description,
                    ReferenceNo = item.ReferenceNo,
                    Department = item.Department,
                    CostCentre = item.CostCentre,
                    Project = item.Project,
                    TransactionType = doc.TransactionType,
                    DocType = xpInfo.ClassType.Name,
                    TableType = GLPostingHelper.GetTableTypeByClassInfo(xpInfo),
                    FromAccount = item.GLAccount,
                    Ref1 = doc.ReferenceNo != item.ReferenceNo ? doc.ReferenceNo : string.Empty

                };

                DRCR drcr;
                // Document's side, opposite the flipped input line.
                drcr = doc.DRCR;

                //DR/CR based on account
                decimal taxAmt, taxAmtLocal;
                taxAmt = taxAmtLocal = default(decimal);

                if (taxCode.GLAccount == null)
                    throw new TaxCodeGLAccountNotDefinedException(item.TaxCode.OutputTaxCode.Id, item.TaxCode.OutputTaxCode.TaxCode);

                _glTran.GLAccount = item.TaxCode.OutputTaxCode.GLAccount;

                // Uses the output code's own rate, which can differ from the input code's, so the
                // pair need not be equal.
                taxAmt = item.SubAmount * item.TaxCode.OutputTaxCode.TaxRate;
                taxAmt = AdjustmentHelper.RoundUp(taxAmt, 2, MidpointRounding.AwayFromZero);

                taxAmtLocal = AdjustmentHelper.RoundUp(taxAmt * doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
                _glTran.ApplyAmount(drcr, taxAmt, taxAmtLocal);
                if (item != null)
                {
                    _glTran.TaxCode = item.TaxCode;
                }
                return _glTran;
            }
            else
                return null;
        }

        #region STI(Service Tax Impact)
        /// <summary>
        /// Splits a gross item amount into a line on the item's account and, when the tax in it
        /// exceeds the tax code's MaximumTaxAmount, a second line for the excess on GSTGLAccount.
        /// Always returns one or two transactions.
        /// </summary>
        public static IEnumerable<GLTransaction> CreateSTIGLTransactions(Session session, IAccountDoc doc, ITaxableAccountDetailItem item)
        {
            XPClassInfo xpInfo = null;
            if (item is IXPSimpleObject)
                xpInfo = session.GetClassInfo(item);
            else
                xpInfo = session.GetClassInfo(doc);
            // Upper limit on tax for one line, read from the tax code.
            decimal par = item.TaxCode.MaximumTaxAmount;
            // Tax contained in the gross NetAmount. Example: 1060.00 at 0.06 → 60.00.
            decimal amt = AdjustmentHelper.RoundUp(item.NetAmount * item.TaxRate / (1 + item.TaxRate), 2, MidpointRounding.AwayFromZero);
            decimal txt = item.TaxAmount;
            decimal diff = amt - txt;

            // Within the cap the item's stored TaxAmount is used and there is no excess. Example:
            // cap 100.00, computed 60.00 → amt = item.TaxAmount, diff 0.
            if (amt <= par)
            {
                amt = txt;
                diff = 0;

            }
            else if (amt > par)
            {
                // Over the cap the excess is split off. Example: cap 50.00, computed 60.00 → diff
                // 10.00, amt 50.00.
                diff = amt - par;
                amt = par;

            }
            // Both converted from the rounded foreign amounts at the document's rate.
            decimal amtLocal = AdjustmentHelper.RoundUp(amt * doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);
            decimal diffLocal = AdjustmentHelper.RoundUp(diff * doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);

            // Accounts run the other way from CreateGLTransaction: GLAccount is the item's and
            // FromAccount the document's.
            var _glTran = new GLTransaction(session)
            {
                JournalType = doc.JournalType,
                Currency = doc.Currency,
                CurrencyRate = doc.CurrencyRate,
                DocumentId = doc.Id,
                TransactionDate = doc.DocDate,
                PostingDate = doc is IPostingDate ? ((IPostingDate)doc).PostingDate : doc.DocDate,
                DocumentCode = doc.DocCode,
                SourceKey = item.Id,
                Description = GLPostingHelper.GetDescription(doc, item),
                ReferenceNo = item.ReferenceNo,
                Department = item.Department,
                CostCentre = item.CostCentre,
                Project = item.Project,
                TransactionType = doc.TransactionType,
                DocType = xpInfo.ClassType.Name,
                TableType = GLPostingHelper.GetTableTypeByClassInfo(xpInfo),
                GLAccount = item.GLAccount,
                FromAccount = doc.GLAccount,
                Ref1 = doc.ReferenceNo != item.ReferenceNo ? doc.ReferenceNo : string.Empty

            };

            DRCR drcr;
            // Detail lines post opposite the document, as elsewhere.
            if (doc == item || item == null)
                drcr = doc.DRCR;
            else
                drcr = (DRCR)(((int)doc.DRCR + 1) % 2);

            //Description
            if (item is IGLPostingDescription)
                _glTran.Description = ((IGLPostingDescription)item).Description;

            if (item is IGLPostingDetailDescription)
                _glTran.DetailDescription = ((IGLPostingDetailDescription)item).DetailDescription;
            if (item is IPostDatedCheque)
                _glTran.IsPostDatedCheque = ((IPostDatedCheque)item).IsPostDatedCheque;
            if (item != null)
            {
                _glTran.TaxCode = item.TaxCode;
            }
            // Same-account codes keep the excess in the single line: 1060.00 − 50.00 = 1010.00.
            if (item.TaxCode.PostGSTExpenseToSameAccount)
            {
                _glTran.ApplyAmount(drcr, item.NetAmount - amt, item.NetAmountLocal - amtLocal);
                return new GLTransaction[] { _glTran };
            }
            //Amount
            _glTran.ApplyAmount(drcr, item.NetAmount - amt - diff, item.NetAmountLocal - amtLocal - diffLocal,false);

            // Otherwise the main line above got net minus capped tax minus excess (1060.00 − 50.00
            // − 10.00 = 1000.00), and a positive excess gets its own line on GSTGLAccount.
            if (diff > 0)
            {
                // Same header as the main line, but the account is the tax code's GSTGLAccount and
                // FromAccount is the item's account.
                var _glDiffTran = new GLTransaction(session)
                {
                    JournalType = doc.JournalType,
                    Currency = doc.Currency,
                    CurrencyRate = doc.CurrencyRate,
                    DocumentId = doc.Id,
                    TransactionDate = doc.DocDate,
                    PostingDate = doc is IPostingDate ? ((IPostingDate)doc).PostingDate : doc.DocDate,
                    DocumentCode = doc.DocCode,
                    SourceKey = item.Id,
                    Description = GLPostingHelper.GetDescription(doc, item),
                    ReferenceNo = item.ReferenceNo,
                    Department = item.Department,
                    CostCentre = item.CostCentre,
                    Project = item.Project,
                    TransactionType = doc.TransactionType,
                    DocType = xpInfo.ClassType.Name,
                    TableType = GLPostingHelper.GetTableTypeByClassInfo(xpInfo),
                    FromAccount = item.GLAccount,
                    GLAccount = item.TaxCode.GSTGLAccount,
                    Ref1 = doc.ReferenceNo != item.ReferenceNo ? doc.ReferenceNo : string.Empty
                };


                // Recomputes the same side as the main line, so both lines post on that side.
                if (doc == item || item == null)
                    drcr = doc.DRCR;
                else
                    drcr = (DRCR)(((int)doc.DRCR + 1) % 2);
                _glDiffTran.ApplyAmount(drcr, diff, diffLocal);

                //Description
                if (item is IGLPostingDescription)
                    _glDiffTran.Description = ((IGLPostingDescription)item).Description;

                if (item is IGLPostingDetailDescription)
                    _glDiffTran.DetailDescription = ((IGLPostingDetailDescription)item).DetailDescription;
                if (item is IPostDatedCheque)
                    _glDiffTran.IsPostDatedCheque = ((IPostDatedCheque)item).IsPostDatedCheque;
                _glDiffTran.TaxCode = item.TaxCode;
                // Main line first, then the excess line.
                return new GLTransaction[] { _glTran, _glDiffTran };
            }

            // No excess: only the main line.
            return new GLTransaction[] { _glTran };
        }
        #endregion  
    }
}
