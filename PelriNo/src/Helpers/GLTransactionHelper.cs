/*
 * Turns an accounting document and its detail lines into general-ledger transaction objects, one
 * or more per line, plus extra tax lines. CreateGLTransactions drives the work. For each detail
 * line it asks CreateGLTransaction for the base entry, splits withholding tax and withholding VAT
 * out of receipt and payment lines, and adds sales and service tax postings through
 * TaxPostingHelper. After the loop it adds country-specific entries: deferred-VAT closing lines
 * from CreateDeferredTaxGLTransaction when the country code is PH, or a self-borne withholding-tax
 * pair when it is MY. All transactions are created in the caller's session, and lines that end up
 * null or without a GL account are dropped before the array is returned.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using PelriNo.BO;
using PelriNo.BO.AP;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.GST;
using PelriNo.BO.Maint;
using PelriNo.BO.Posting;
using PelriNo.BO.WTax;
using PelriNo.Common;
using PelriNo.Exceptions;
using PelriNo.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.Helpers
{
    /// <summary>
    /// Holds no state of its own. Every method reads from, and creates objects in, the Session
    /// passed to it, so the returned GLTransaction objects are created in that session.
    /// </summary>
    public static class GLTransactionHelper
    {
        /// <summary>
        /// Returns the ledger lines for doc in the order they were produced. For each item that
        /// means its split-off withholding lines, then its base line, then its tax posting lines.
        /// The country-specific lines come last. The filtered result is materialized with ToArray.
        /// An empty sourceItems still runs the country sections, which read matched data straight
        /// from the session and the document.
        /// </summary>
        public static IEnumerable<GLTransaction> CreateGLTransactions(Session session, IAccountDoc doc, IEnumerable<IAccountDetailItem> sourceItems)
        {
            var result = new List<GLTransaction>();
            foreach (var item in sourceItems)
            {
                // Lines with no account skip both the STI path and the base posting, but the
                // service-tax block after this if still runs for them.
                if (item.GLAccount != null)
                {
                    // A taxable line whose tax code is of type STI is posted entirely by
                    // TaxPostingHelper.CreateSTIGLTransactions. It gets no base line from
                    // CreateGLTransaction and no withholding split here.
                    if ((item is ITaxableAccountDetailItem) && (item as ITaxableAccountDetailItem).TaxCode != null
                        && (item as ITaxableAccountDetailItem).TaxCode.TaxDescription == TaxDescription.STI)
                        result.AddRange(TaxPostingHelper.CreateSTIGLTransactions(session, doc, item as ITaxableAccountDetailItem));
                    else
                    {
                        // May be null. CreateGLTransaction returns null when both amounts are
                        // zero, or when a withholding-matched receipt or payment line has no
                        // WTaxDate yet.
                        var glTransaction = CreateGLTransaction(session, doc, item);
                        // The withholding split only applies to receipts and payments; for any
                        // other document the base line is added unchanged.
                        if (glTransaction != null && (doc is ARReceipt || doc is APPayment))
                        {
                            // The class info, and with it the table type and DocType, comes from
                            // the item when XAF reports its type as persistent, otherwise from the
                            // document. CreateGLTransaction makes the same choice, so the split
                            // lines carry the same table type as the base line.
                            XPClassInfo ci = null;
                            ITypeInfo typeInfo = DevExpress.ExpressApp.XafTypesInfo.Instance.FindTypeInfo(item.GetType());
                            if (typeInfo != null && typeInfo.IsPersistent) ci = session.GetClassInfo(item);
                            else ci = session.GetClassInfo(doc);
                            TableType tt = GLPostingHelper.GetTableTypeByClassInfo(ci);
                            // For enum values 0 and 1, (n + 1) % 2 returns the other value, giving
                            // the side opposite the document's DRCR. CreateGLTransaction applies
                            // the same side to the base line, so split-off lines post on the same
                            // side as the amount taken from it.
                            DRCR drcr = (DRCR)(((int)doc.DRCR + 1) % 2);
                            // Placeholder date. Within the split blocks below it is replaced by
                            // WTaxDate before any line reads it.
                            DateTime postingDate = new DateTime(DateTime.Now.Year, 1, 1);
                            // Receipt lines get both withholding tax and withholding VAT split
                            // out; payment lines further down get only withholding tax. Only rows
                            // whose table type is the receipt or payment detail table qualify.
                            if (doc is ARReceipt && tt == TableType.ReceiptDetails)
                            {
                                // A line that withholding-tax or withholding-VAT matched data
                                // points to directly is handled inside CreateGLTransaction, which
                                // dates it at WTaxDate. The split below runs only for lines that
                                // neither kind of matched data references.
                                var arData = session.QueryInTransaction<ARMatchedDataByWTax>().Where(a => a.ReceiptDetail == item).FirstOrDefault();
                                var arDataByVat = session.QueryInTransaction<ARMatchedDataByWVat>().Where(a => a.ReceiptDetail == item).FirstOrDefault();
                                if (arData == null && arDataByVat == null)
                                {
                                    // Collects every withholding-tax row matched against this
                                    // receipt, found through ARMatchedData.PaymentId equal to the
                                    // receipt's Id.
                                    var arWaxData = session.QueryInTransaction<ARMatchedDataByWTax>().Where(a => a.ARMatchedData.PaymentId == doc.Id);
                                    if (arWaxData != null)
                                    {
                                        foreach (var dtl in arWaxData)
                                        {
                                            // The withheld amount is taken off the base line's
                                            // credit side even when WTaxDate is unset; in that
                                            // case no separate line is created. Example: a base
                                            // credit of 1,000.00 with rows of 20.00 and 30.00
                                            // leaves 950.00 on the base line. With a WTaxDate
                                            // there are also two extra lines of 20.00 and 30.00.
                                            glTransaction.CreditForeign -= dtl.WTaxAmount;
                                            glTransaction.CreditLocal -= dtl.WTaxAmountLocal;
                                            // DateTime.MinValue means the receipt has no
                                            // withholding-tax date, so the amount is only removed
                                            // from the base line.
                                            if ((doc as IWTaxDate).WTaxDate != DateTime.MinValue)
                                            {
                                                postingDate = (doc as IWTaxDate).WTaxDate;
                                                // Builds the split-off withholding-tax line with the
                                                // same header, dimension and account fields as the
                                                // base line, but dated at WTaxDate.
                                                GLTransaction gl = new GLTransaction(session);
                                                gl.Currency = doc.Currency;
                                                gl.CurrencyRate = doc.CurrencyRate;
                                                gl.DocumentId = doc.Id;
                                                gl.TransactionDate = doc.DocDate;
                                                gl.PostingDate = postingDate;
                                                gl.DocumentCode = doc.DocCode;
                                                gl.JournalType = doc.JournalType;
                                                gl.SourceKey = item.Id;
                                                gl.GLAccount = item.GLAccount;
                                                gl.Description = GLPostingHelper.GetDescription(doc, item);
                                                gl.ReferenceNo = string.IsNullOrWhiteSpace(item.ReferenceNo) ? doc.ReferenceNo : item.ReferenceNo;
                                                gl.Department = item.Department;
                                                gl.CostCentre = item.CostCentre;
                                                gl.Project = item.Project;
                                                gl.TransactionType = doc.TransactionType;
                                                gl.DocType = ci.TableName;
                                                gl.TableType = tt;
                                                gl.FromAccount = doc.GLAccount;
                                                // Unlike the base line, whose Ref1 comes from
                                                // IReferenceComplex, this line's Ref1 holds the
                                                // document's ReferenceNo when it differs from the
                                                // item's, and an empty string when they match.
                                                gl.Ref1 = doc.ReferenceNo != item.ReferenceNo ? doc.ReferenceNo : string.Empty;

                                                // Posts the withheld foreign and local amounts on
                                                // drcr, the side the base line uses.
                                                gl.ApplyAmount(drcr, dtl.WTaxAmount, dtl.WTaxAmountLocal, false);

                                                // These overrides follow those in
                                                // CreateGLTransaction in the same order. A deposit,
                                                // bounced-cheque, refund or forfeit date therefore
                                                // replaces WTaxDate as the posting date.
                                                if (doc is IGLPostingFromAccount && item.GLAccount == doc.GLAccount) gl.FromAccount = (doc as IGLPostingFromAccount).FromAccount;
                                                if (item is IGLPostingDescription) gl.Description = (item as IGLPostingDescription).Description;
                                                if (item is IGLPostingDetailDescription) gl.DetailDescription = (item as IGLPostingDetailDescription).DetailDescription;
                                                if (item is IPostDatedCheque) gl.IsPostDatedCheque = (item as IPostDatedCheque).IsPostDatedCheque;
                                                if (item is ITaxableAccountDetailItem)
                                                {
                                                    ITaxableAccountDetailItem trc = (item as ITaxableAccountDetailItem);
                                                    gl.TaxCode = trc.TaxCode;
                                                }
                                                // Deposit lines take their GST reverse date and
                                                // bounced-cheque lines their bounced date as posting
                                                // date, and bounced-cheque lines are flagged as
                                                // such.
                                                if (item is IDepositAccountDetailItem) gl.PostingDate = (item as IDepositAccountDetailItem).GSTReverseDate;
                                                else if (item is IBouncedChequeAccountDetailItem)
                                                {
                                                    gl.PostingDate = (item as IBouncedChequeAccountDetailItem).BouncedDate;
                                                    gl.IsBouncedCheque = true;
                                                }
                                                // When the line's own document is a refund, the
                                                // code, transaction date and posting date switch to
                                                // the refund's values. The forfeit check that
                                                // follows can override the dates again.
                                                if (item.Doc is IRefundAccount)
                                                {
                                                    gl.DocumentCode = (item.Doc as IRefundAccount).RefundCode;
                                                    gl.TransactionDate = (item.Doc as IRefundAccount).RefundDate;
                                                    gl.PostingDate = item.Doc is IPostingDate ? (item.Doc as IPostingDate).PostingDate : item.Doc.DocDate;
                                                }

                                                if (item.Doc is IForfeitAccount)
                                                {
                                                    gl.TransactionDate = (item.Doc as IForfeitAccount).ForfeitDate;
                                                    gl.PostingDate = item.Doc is IPostingDate ? (item.Doc as IPostingDate).PostingDate : item.Doc.DocDate;
                                                }
                                                // Split lines are added to result before the base
                                                // line. The base line is added only after every
                                                // split has adjusted its amounts.
                                                result.Add(gl);
                                            }
                                        }
                                    }

                                    // Repeats the split for withholding-VAT rows matched to this
                                    // receipt, using WVatAmount and WVatAmountLocal. It runs after
                                    // the withholding-tax split, so the base line's credit ends up
                                    // reduced by both totals.
                                    var arVatData = session.QueryInTransaction<ARMatchedDataByWVat>().Where(a => a.ARMatchedData.PaymentId == doc.Id);
                                    if (arVatData != null)
                                    {
                                        foreach (var dtl in arVatData)
                                        {
                                            glTransaction.CreditForeign -= dtl.WVatAmount;
                                            glTransaction.CreditLocal -= dtl.WVatAmountLocal;
                                            // As with withholding tax, the separate VAT line
                                            // exists only when the receipt has a WTaxDate, and it
                                            // is posted at that date.
                                            if ((doc as IWTaxDate).WTaxDate != DateTime.MinValue)
                                            {
                                                postingDate = (doc as IWTaxDate).WTaxDate;
                                                GLTransaction gl = new GLTransaction(session);
                                                gl.Currency = doc.Currency;
                                                gl.CurrencyRate = doc.CurrencyRate;
                                                gl.DocumentId = doc.Id;
                                                gl.TransactionDate = doc.DocDate;
                                                gl.PostingDate = postingDate;
                                                gl.DocumentCode = doc.DocCode;
                                                gl.JournalType = doc.JournalType;
                                                gl.SourceKey = item.Id;
                                                gl.GLAccount = item.GLAccount;
                                                gl.Description = GLPostingHelper.GetDescription(doc, item);
                                                gl.ReferenceNo = string.IsNullOrWhiteSpace(item.ReferenceNo) ? doc.ReferenceNo : item.ReferenceNo;
                                                gl.Department = item.Department;
                                                gl.CostCentre = item.CostCentre;
                                                gl.Project = item.Project;
                                                gl.TransactionType = doc.TransactionType;
                                                gl.DocType = ci.TableName;
                                                gl.TableType = tt;
                                                gl.FromAccount = doc.GLAccount;
                                                gl.Ref1 = doc.ReferenceNo != item.ReferenceNo ? doc.ReferenceNo : string.Empty;

                                                gl.ApplyAmount(drcr, dtl.WVatAmount, dtl.WVatAmountLocal, false);

                                                if (doc is IGLPostingFromAccount && item.GLAccount == doc.GLAccount) gl.FromAccount = (doc as IGLPostingFromAccount).FromAccount;
                                                if (item is IGLPostingDescription) gl.Description = (item as IGLPostingDescription).Description;
                                                if (item is IGLPostingDetailDescription) gl.DetailDescription = (item as IGLPostingDetailDescription).DetailDescription;
                                                if (item is IPostDatedCheque) gl.IsPostDatedCheque = (item as IPostDatedCheque).IsPostDatedCheque;
                                                if (item is ITaxableAccountDetailItem)
                                                {
                                                    ITaxableAccountDetailItem trc = (item as ITaxableAccountDetailItem);
                                                    gl.TaxCode = trc.TaxCode;
                                                }
                                                if (item is IDepositAccountDetailItem) gl.PostingDate = (item as IDepositAccountDetailItem).GSTReverseDate;
                                                else if (item is IBouncedChequeAccountDetailItem)
                                                {
                                                    gl.PostingDate = (item as IBouncedChequeAccountDetailItem).BouncedDate;
                                                    gl.IsBouncedCheque = true;
                                                }
                                                if (item.Doc is IRefundAccount)
                                                {
                                                    gl.DocumentCode = (item.Doc as IRefundAccount).RefundCode;
                                                    gl.TransactionDate = (item.Doc as IRefundAccount).RefundDate;
                                                    gl.PostingDate = item.Doc is IPostingDate ? (item.Doc as IPostingDate).PostingDate : item.Doc.DocDate;
                                                }

                                                if (item.Doc is IForfeitAccount)
                                                {
                                                    gl.TransactionDate = (item.Doc as IForfeitAccount).ForfeitDate;
                                                    gl.PostingDate = item.Doc is IPostingDate ? (item.Doc as IPostingDate).PostingDate : item.Doc.DocDate;
                                                }
                                                result.Add(gl);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (doc is APPayment && tt == TableType.PaymentDetails)
                            {
                                // Payments only split withholding tax; this branch has no
                                // withholding-VAT counterpart. A payment line that withholding-tax
                                // matched data points to directly is dated in CreateGLTransaction
                                // instead.
                                var apData = session.QueryInTransaction<APMatchedDataByWTax>().Where(a => a.PaymentDetail == item).FirstOrDefault();
                                if (apData == null)
                                {
                                    var apWTaxData = session.QueryInTransaction<APMatchedDataByWTax>().Where(a => a.APMatchedData.PaymentId == doc.Id);
                                    if (apWTaxData != null)
                                    {
                                        foreach (var dtl in apWTaxData)
                                        {
                                            // This branch reduces the debit side of the base line.
                                            // Example: a 500.00 debit with 50.00 withheld leaves
                                            // 450.00, and with a WTaxDate a separate 50.00 line is
                                            // added.
                                            glTransaction.DebitForeign -= dtl.WTaxAmount;
                                            glTransaction.DebitLocal -= dtl.WTaxAmountLocal;
                                            if ((doc as IWTaxDate).WTaxDate != DateTime.MinValue)
                                            {
                                                postingDate = (doc as IWTaxDate).WTaxDate;
                                                GLTransaction gl = new GLTransaction(session);
                                                gl.Currency = doc.Currency;
                                                gl.CurrencyRate = doc.CurrencyRate;
                                                gl.DocumentId = doc.Id;
                                                gl.TransactionDate = doc.DocDate;
                                                gl.PostingDate = postingDate;
                                                gl.DocumentCode = doc.DocCode;
                                                gl.JournalType = doc.JournalType;
                                                gl.SourceKey = item.Id;
                                                gl.GLAccount = item.GLAccount;
                                                gl.Description = GLPostingHelper.GetDescription(doc, item);
                                                gl.ReferenceNo = string.IsNullOrWhiteSpace(item.ReferenceNo) ? doc.ReferenceNo : item.ReferenceNo;
                                                gl.Department = item.Department;
                                                gl.CostCentre = item.CostCentre;
                                                gl.Project = item.Project;
                                                gl.TransactionType = doc.TransactionType;
                                                gl.DocType = ci.TableName;
                                                gl.TableType = tt;
                                                gl.FromAccount = doc.GLAccount;
                                                gl.Ref1 = doc.ReferenceNo != item.ReferenceNo ? doc.ReferenceNo : string.Empty;

                                                gl.ApplyAmount(drcr, dtl.WTaxAmount, dtl.WTaxAmountLocal, false);

                                                if (doc is IGLPostingFromAccount && item.GLAccount == doc.GLAccount) gl.FromAccount = (doc as IGLPostingFromAccount).FromAccount;
                                                if (item is IGLPostingDescription) gl.Description = (item as IGLPostingDescription).Description;
                                                if (item is IGLPostingDetailDescription) gl.DetailDescription = (item as IGLPostingDetailDescription).DetailDescription;
                                                if (item is IPostDatedCheque) gl.IsPostDatedCheque = (item as IPostDatedCheque).IsPostDatedCheque;
                                                if (item is ITaxableAccountDetailItem)
                                                {
                                                    ITaxableAccountDetailItem trc = (item as ITaxableAccountDetailItem);
                                                    gl.TaxCode = trc.TaxCode;
                                                }
                                                if (item is IDepositAccountDetailItem) gl.PostingDate = (item as IDepositAccountDetailItem).GSTReverseDate;
                                                else if (item is IBouncedChequeAccountDetailItem)
                                                {
                                                    gl.PostingDate = (item as IBouncedChequeAccountDetailItem).BouncedDate;
                                                    gl.IsBouncedCheque = true;
                                                }
                                                if (item.Doc is IRefundAccount)
                                                {
                                                    gl.DocumentCode = (item.Doc as IRefundAccount).RefundCode;
                                                    gl.TransactionDate = (item.Doc as IRefundAccount).RefundDate;
                                                    gl.PostingDate = item.Doc is IPostingDate ? (item.Doc as IPostingDate).PostingDate : item.Doc.DocDate;
                                                }

                                                if (item.Doc is IForfeitAccount)
                                                {
                                                    gl.TransactionDate = (item.Doc as IForfeitAccount).ForfeitDate;
                                                    gl.PostingDate = item.Doc is IPostingDate ? (item.Doc as IPostingDate).PostingDate : item.Doc.DocDate;
                                                }
                                                result.Add(gl);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        // Added even when null; the final filter removes nulls before returning.
                        result.Add(glTransaction);
                    }
                }

                #region SSTPosting
                // Looks up service-tax matched data that points at this item as either a receipt
                // detail or a journal detail, queried within the session's transaction so pending
                // changes are included. This runs for every item, including those without a
                // GLAccount and those posted through the STI path.
                var data = session.QueryInTransaction<SSTMatched>().Where(o => o.ReceiptDetail.Id == item.Id || o.JournalDetail.Id == item.Id).FirstOrDefault();
                if (item is ITaxableAccountDetailItem)
                {
                    // Receipts and journals post service tax for matched lines here and for
                    // unmatched lines below; other document types post it for unmatched lines.
                    if ((doc is ARReceipt || doc is Journal) && data != null)
                    {
                        // A line without its own tax code may be a journal line not yet saved, so
                        // its ServiceTaxCode is looked up among the session's objects to save by
                        // matching Id. If neither source yields a code, continue moves on to the
                        // next item and no tax posting is created.
                        var tc = (item as ITaxableAccountDetailItem).TaxCode;
                        if (tc == null)
                        {
                            tc = session.GetObjectsToSave(true).OfType<JournalDetail>().Where(o => o.Id == (item as ITaxableAccountDetailItem).Id)
                                                         .FirstOrDefault()?.ServiceTaxCode;
                            if (tc == null) continue;
                        }

                        // CreateTaxPosting receives the item itself, not the resolved code; the
                        // resolved code only decides whether posting happens. Its lines are
                        // appended after the item's base line.
                        result.AddRange(TaxPostingHelper.CreateTaxPosting(session, doc, (ITaxableAccountDetailItem)item));
                    }
                    else
                    {
                        if (data == null)
                        {
                            // Same tax-code fallback as in the matched branch above.
                            var tc = (item as ITaxableAccountDetailItem).TaxCode;
                            if (tc == null)
                            {
                                tc = session.GetObjectsToSave(true).OfType<JournalDetail>().Where(o => o.Id == (item as ITaxableAccountDetailItem).Id)
                                                         .FirstOrDefault()?.ServiceTaxCode;
                                if (tc == null) continue;
                            }

                            result.AddRange(TaxPostingHelper.CreateTaxPosting(session, doc, (ITaxableAccountDetailItem)item));
                        }
                    }
                }
                #endregion
            }

            #region SalesReceipt-Tax
            // The deferred-VAT section runs when either the global country code or the stored
            // CountryCode system setting, which defaults to MY when absent, is PH. Checking both
            // means either source alone can enable it.
            if (PelriNo.Sys.GlobalData.CountryCode == "PH" || SystemData.GetSystemData<string>(session, "CountryCode", "MY") == "PH")
            {
                // Reused for every matched row and cleared before each one, so each call to
                // CreateDeferredTaxGLTransaction sees only that row's items.
                var taxableItems = new List<ITaxableAccountDetailItem>();
                if (doc is ARReceipt || doc is APPayment)
                {
                    decimal totalPayment = 0m;
                    decimal totalWTax = 0m;
                    // A document that does not implement ITaxDate gets 0001-01-01, the same value
                    // as an unset TaxDate, so the check below skips all deferred-VAT postings for
                    // it.
                    DateTime docTaxDate = doc is ITaxDate? (doc as ITaxDate).TaxDate : new DateTime(1, 1, 1);

                    if (docTaxDate != new DateTime(1, 1, 1))
                    {
                        if (doc is ARReceipt)
                        {
                            // Matched rows still pending in the session with a positive payment
                            // take priority. The query has no document filter, so it returns every
                            // such pending ARMatchedData row in the session.
                            var paymentDetails = session.GetObjectsToSave().OfType<ARMatchedData>().Where(o => o.Payment > 0).ToList();
                            if (paymentDetails.Count == 0)
                            {
                                // With nothing pending, the receipt's saved MatchedDetails with a
                                // positive payment are used instead. This branch has no fallback
                                // for empty TaxableDetailItems, so a row whose paid document lists
                                // no items produces no lines.
                                paymentDetails = (doc as ARReceipt).MatchedDetails.Where(o => o.Payment > 0).ToList();
                                foreach (var arData in paymentDetails)
                                {
                                    taxableItems.Clear();

                                    var payForObject = arData.GetPayForObject();
                                    // Only matched rows whose paid document is flagged as deferred
                                    // VAT lead to postings; all others are skipped.
                                    if (payForObject is IDeferredVAT && (payForObject as IDeferredVAT).IsDeferredVAT)
                                    {
                                        // totalPayment is this row's own payment, not a running
                                        // total, and is overwritten for each row. totalWTax sums
                                        // the row's withholding-tax entries.
                                        totalPayment = arData.Payment;
                                        totalWTax = arData.ARMatchedDataByWTax.Sum(o => o.WTaxAmount);//because this is receipt workflow

                                        foreach (var item in (payForObject as IDeferredVAT).TaxableDetailItems)
                                            taxableItems.Add(item);

                                        // Rows here already passed the Payment > 0 filter above.
                                        if (totalPayment > 0) result.AddRange(CreateDeferredTaxGLTransaction(session, doc, totalPayment, totalWTax, taxableItems));
                                    }
                                }
                            }
                            else
                            {
                                foreach (var arData in paymentDetails)
                                {
                                    taxableItems.Clear();

                                    var payForObject = arData.GetPayForObject();
                                    if (payForObject is IDeferredVAT && (payForObject as IDeferredVAT).IsDeferredVAT)
                                    {
                                        totalPayment = arData.Payment;
                                        totalWTax = arData.ARMatchedDataByWTax.Sum(o => o.WTaxAmount);//because this is receipt workflow

                                        foreach (var item in (payForObject as IDeferredVAT).TaxableDetailItems)
                                            taxableItems.Add(item);

                                        // When the paid document lists no taxable detail items, a
                                        // past invoice or past debit note becomes one synthetic
                                        // detail line. It carries the header's tax code, rate and
                                        // totals, so the deferred VAT can still be closed on the
                                        // whole document. Other pay-for types leave the list empty
                                        // and produce no lines.
                                        if (taxableItems.Count == 0)
                                        {
                                            if (payForObject is PastInvoices)
                                            {
                                                // Created in the same session and linked back to the
                                                // past invoice. CreateDeferredTaxGLTransaction reads
                                                // its TaxCode and TaxAmount.
                                                InvoiceDetails dtl = new InvoiceDetails(session);
                                                var temp = payForObject as PastInvoices;
                                                dtl.TaxCode = temp.TaxCode;
                                                dtl.IsTaxInclusive = temp.IsTaxInclusive;
                                                dtl.TaxRate = temp.TaxRate;
                                                dtl.Amount = temp.TotalAmount;
                                                dtl.AmountLocal = temp.TotalAmountLocal;
                                                dtl.SubAmount = temp.SubtotalAmount;
                                                dtl.SubAmountLocal = temp.SubtotalAmountLocal;
                                                dtl.TaxAmount = temp.TaxTotalAmount;
                                                dtl.TaxAmountLocal = temp.TaxTotalAmountLocal;
                                                dtl.NetAmount = temp.NetTotalAmount;
                                                dtl.NetAmountLocal = temp.NetTotalAmountLocal;
                                                dtl.TaxExclusiveAmount = temp.TaxExclusiveTotalAmount;
                                                dtl.TaxExclusiveAmountLocal = temp.TaxExclusiveTotalAmountLocal;
                                                dtl.Invoice = temp;
                                                taxableItems.Add(dtl);
                                            }
                                            else if (payForObject is PastARDN)
                                            {
                                                ARDNDetails dtl = new ARDNDetails(session);
                                                var temp = payForObject as PastARDN;
                                                dtl.TaxCode = temp.TaxCode;
                                                dtl.IsTaxInclusive = temp.IsTaxInclusive;
                                                dtl.TaxRate = temp.TaxRate;
                                                dtl.Amount = temp.TotalAmount;
                                                dtl.AmountLocal = temp.TotalAmountLocal;
                                                dtl.SubAmount = temp.SubtotalAmount;
                                                dtl.SubAmountLocal = temp.SubtotalAmountLocal;
                                                dtl.TaxAmount = temp.TaxTotalAmount;
                                                dtl.TaxAmountLocal = temp.TaxTotalAmountLocal;
                                                dtl.NetAmount = temp.NetTotalAmount;
                                                dtl.NetAmountLocal = temp.NetTotalAmountLocal;
                                                dtl.TaxExclusiveAmount = temp.TaxExclusiveTotalAmount;
                                                dtl.TaxExclusiveAmountLocal = temp.TaxExclusiveTotalAmountLocal;
                                                dtl.ARDN = temp;
                                                taxableItems.Add(dtl);
                                            }
                                        }

                                        if (totalPayment > 0) result.AddRange(CreateDeferredTaxGLTransaction(session, doc, totalPayment, totalWTax, taxableItems));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Payment counterpart of the receipt logic: pending APMatchedData rows
                            // with a positive payment come first, otherwise the payment's own
                            // MatchedDetails are used.
                            var paymentDetails = session.GetObjectsToSave().OfType<APMatchedData>().Where(o => o.Payment > 0).ToList();
                            if (paymentDetails.Count == 0)
                            {
                                paymentDetails = (doc as APPayment).MatchedDetails.Where(o => o.Payment > 0).ToList();
                                foreach (var apData in paymentDetails)
                                {
                                    taxableItems.Clear();

                                    var payForObject = apData.GetPayForObject();
                                    if (payForObject is IDeferredVAT && (payForObject as IDeferredVAT).IsDeferredVAT)
                                    {
                                        totalPayment = apData.Payment;
                                        totalWTax = apData.APMatchedDataByWTax.Sum(o => o.WTaxAmount);

                                        foreach (var item in (payForObject as IDeferredVAT).TaxableDetailItems)
                                            taxableItems.Add(item);

                                        if (totalPayment > 0) result.AddRange(CreateDeferredTaxGLTransaction(session, doc, totalPayment, totalWTax, taxableItems));
                                    }
                                }
                            }
                            else
                            {
                                foreach (var apData in paymentDetails)
                                {
                                    taxableItems.Clear();

                                    var payForObject = apData.GetPayForObject();
                                    if (payForObject is IDeferredVAT && (payForObject as IDeferredVAT).IsDeferredVAT)
                                    {
                                        totalPayment = apData.Payment;
                                        totalWTax = apData.APMatchedDataByWTax.Sum(o => o.WTaxAmount);

                                        foreach (var item in (payForObject as IDeferredVAT).TaxableDetailItems)
                                            taxableItems.Add(item);

                                        if (taxableItems.Count == 0)
                                        {
                                            // Past bills and past AP debit notes are synthesized
                                            // the same way as past invoices on the receipt side.
                                            if (payForObject is PastBills)
                                            {
                                                BillDetails dtl = new BillDetails(session);
                                                var temp = payForObject as PastBills;
                                                dtl.TaxCode = temp.TaxCode;
                                                dtl.IsTaxInclusive = temp.IsTaxInclusive;
                                                dtl.TaxRate = temp.TaxRate;
                                                dtl.Amount = temp.TotalAmount;
                                                dtl.AmountLocal = temp.TotalAmountLocal;
                                                dtl.SubAmount = temp.SubtotalAmount;
                                                dtl.SubAmountLocal = temp.SubtotalAmountLocal;
                                                dtl.TaxAmount = temp.TaxTotalAmount;
                                                dtl.TaxAmountLocal = temp.TaxTotalAmountLocal;
                                                dtl.NetAmount = temp.NetTotalAmount;
                                                dtl.NetAmountLocal = temp.NetTotalAmountLocal;
                                                dtl.TaxExclusiveAmount = temp.TaxExclusiveTotalAmount;
                                                dtl.TaxExclusiveAmountLocal = temp.TaxExclusiveTotalAmountLocal;
                                                dtl.Bill = temp;
                                                taxableItems.Add(dtl);
                                            }
                                            else if (payForObject is PastAPDN)
                                            {
                                                APDNDetails dtl = new APDNDetails(session);
                                                var temp = payForObject as PastAPDN;
                                                dtl.TaxCode = temp.TaxCode;
                                                dtl.IsTaxInclusive = temp.IsTaxInclusive;
                                                dtl.TaxRate = temp.TaxRate;
                                                dtl.Amount = temp.TotalAmount;
                                                dtl.AmountLocal = temp.TotalAmountLocal;
                                                dtl.SubAmount = temp.SubtotalAmount;
                                                dtl.SubAmountLocal = temp.SubtotalAmountLocal;
                                                dtl.TaxAmount = temp.TaxTotalAmount;
                                                dtl.TaxAmountLocal = temp.TaxTotalAmountLocal;
                                                dtl.NetAmount = temp.NetTotalAmount;
                                                dtl.NetAmountLocal = temp.NetTotalAmountLocal;
                                                dtl.TaxExclusiveAmount = temp.TaxExclusiveTotalAmount;
                                                dtl.TaxExclusiveAmountLocal = temp.TaxExclusiveTotalAmountLocal;
                                                dtl.APDN = temp;
                                                taxableItems.Add(dtl);
                                            }
                                        }

                                        if (totalPayment > 0) result.AddRange(CreateDeferredTaxGLTransaction(session, doc, totalPayment, totalWTax, taxableItems));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (doc is Journal)
                {
                    // Journals can settle both receivables and payables, so both AR and AP matched
                    // rows are processed, each with the same pending-first rule.
                    decimal totalPayment = 0m;
                    decimal totalWTax = 0m;

                    var arMatchedItems = session.GetObjectsToSave().OfType<ARMatchedData>().Where(o => o.Payment > 0).ToList();
                    // With nothing pending, every ARMatchedData row attached to the journal's
                    // details is gathered. Unlike the receipt and payment fallbacks there is no
                    // Payment > 0 filter, so only the totalPayment check below drops non-positive
                    // rows.
                    if (arMatchedItems.Count == 0)
                    {
                        (doc as Journal).Details.ForEach(a =>
                        {
                            if (a.ARMatchedData.Count > 0) arMatchedItems.AddRange(a.ARMatchedData);
                        });

                        foreach (var arData in arMatchedItems)
                        {
                            taxableItems.Clear();

                            var payForObject = arData.GetPayForObject();
                            if (payForObject is IDeferredVAT && (payForObject as IDeferredVAT).IsDeferredVAT)
                            {
                                totalPayment = arData.Payment;
                                totalWTax = arData.ARMatchedDataByWTax.Sum(o => o.WTaxAmount);

                                foreach (var item in (payForObject as IDeferredVAT).TaxableDetailItems)
                                    taxableItems.Add(item);

                                if (totalPayment > 0) result.AddRange(CreateDeferredTaxGLTransaction(session, doc, totalPayment, totalWTax, taxableItems));
                            }
                        }
                    }
                    else
                    {
                        foreach (var arData in arMatchedItems)
                        {
                            taxableItems.Clear();

                            var payForObject = arData.GetPayForObject();
                            if (payForObject is IDeferredVAT && (payForObject as IDeferredVAT).IsDeferredVAT)
                            {
                                totalPayment = arData.Payment;
                                totalWTax = arData.ARMatchedDataByWTax.Sum(o => o.WTaxAmount);

                                foreach (var item in (payForObject as IDeferredVAT).TaxableDetailItems)
                                    taxableItems.Add(item);

                                if (taxableItems.Count == 0)
                                {
                                    if (payForObject is PastInvoices)
                                    {
                                        InvoiceDetails dtl = new InvoiceDetails(session);
                                        var temp = payForObject as PastInvoices;
                                        dtl.TaxCode = temp.TaxCode;
                                        dtl.IsTaxInclusive = temp.IsTaxInclusive;
                                        dtl.TaxRate = temp.TaxRate;
                                        dtl.Amount = temp.TotalAmount;
                                        dtl.AmountLocal = temp.TotalAmountLocal;
                                        dtl.SubAmount = temp.SubtotalAmount;
                                        dtl.SubAmountLocal = temp.SubtotalAmountLocal;
                                        dtl.TaxAmount = temp.TaxTotalAmount;
                                        dtl.TaxAmountLocal = temp.TaxTotalAmountLocal;
                                        dtl.NetAmount = temp.NetTotalAmount;
                                        dtl.NetAmountLocal = temp.NetTotalAmountLocal;
                                        dtl.TaxExclusiveAmount = temp.TaxExclusiveTotalAmount;
                                        dtl.TaxExclusiveAmountLocal = temp.TaxExclusiveTotalAmountLocal;
                                        dtl.Invoice = temp;
                                        taxableItems.Add(dtl);
                                    }
                                    else if (payForObject is PastARDN)
                                    {
                                        ARDNDetails dtl = new ARDNDetails(session);
                                        var temp = payForObject as PastARDN;
                                        dtl.TaxCode = temp.TaxCode;
                                        dtl.IsTaxInclusive = temp.IsTaxInclusive;
                                        dtl.TaxRate = temp.TaxRate;
                                        dtl.Amount = temp.TotalAmount;
                                        dtl.AmountLocal = temp.TotalAmountLocal;
                                        dtl.SubAmount = temp.SubtotalAmount;
                                        dtl.SubAmountLocal = temp.SubtotalAmountLocal;
                                        dtl.TaxAmount = temp.TaxTotalAmount;
                                        dtl.TaxAmountLocal = temp.TaxTotalAmountLocal;
                                        dtl.NetAmount = temp.NetTotalAmount;
                                        dtl.NetAmountLocal = temp.NetTotalAmountLocal;
                                        dtl.TaxExclusiveAmount = temp.TaxExclusiveTotalAmount;
                                        dtl.TaxExclusiveAmountLocal = temp.TaxExclusiveTotalAmountLocal;
                                        dtl.ARDN = temp;
                                        taxableItems.Add(dtl);
                                    }
                                }

                                if (totalPayment > 0) result.AddRange(CreateDeferredTaxGLTransaction(session, doc, totalPayment, totalWTax, taxableItems));
                            }
                        }
                    }

                    // Same handling for payables matched through the journal's details, again with
                    // no payment filter in the fallback.
                    var apMatchedItems = session.GetObjectsToSave().OfType<APMatchedData>().Where(o => o.Payment > 0).ToList();
                    if(apMatchedItems.Count == 0)
                    {
                        (doc as Journal).Details.ForEach(a =>
                        {
                            if (a.APMatchedData.Count > 0) apMatchedItems.AddRange(a.APMatchedData);
                        });

                        foreach (var apData in apMatchedItems)
                        {
                            taxableItems.Clear();

                            var payForObject = apData.GetPayForObject();
                            if (payForObject is IDeferredVAT && (payForObject as IDeferredVAT).IsDeferredVAT)
                            {
                                totalPayment = apData.Payment;
                                totalWTax = apData.APMatchedDataByWTax.Sum(o => o.WTaxAmount);

                                foreach (var item in (payForObject as IDeferredVAT).TaxableDetailItems)
                                    taxableItems.Add(item);

                                if (totalPayment > 0) result.AddRange(CreateDeferredTaxGLTransaction(session, doc, totalPayment, totalWTax, taxableItems));
                            }
                        }
                    }
                    else
                    {
                        foreach (var apData in apMatchedItems)
                        {
                            taxableItems.Clear();

                            var payForObject = apData.GetPayForObject();
                            if (payForObject is IDeferredVAT && (payForObject as IDeferredVAT).IsDeferredVAT)
                            {
                                totalPayment = apData.Payment;
                                totalWTax = apData.APMatchedDataByWTax.Sum(o => o.WTaxAmount);

                                foreach (var item in (payForObject as IDeferredVAT).TaxableDetailItems)
                                    taxableItems.Add(item);

                                if (taxableItems.Count == 0)
                                {
                                    if (payForObject is PastBills)
                                    {
                                        BillDetails dtl = new BillDetails(session);
                                        var temp = payForObject as PastBills;
                                        dtl.TaxCode = temp.TaxCode;
                                        dtl.IsTaxInclusive = temp.IsTaxInclusive;
                                        dtl.TaxRate = temp.TaxRate;
                                        dtl.Amount = temp.TotalAmount;
                                        dtl.AmountLocal = temp.TotalAmountLocal;
                                        dtl.SubAmount = temp.SubtotalAmount;
                                        dtl.SubAmountLocal = temp.SubtotalAmountLocal;
                                        dtl.TaxAmount = temp.TaxTotalAmount;
                                        dtl.TaxAmountLocal = temp.TaxTotalAmountLocal;
                                        dtl.NetAmount = temp.NetTotalAmount;
                                        dtl.NetAmountLocal = temp.NetTotalAmountLocal;
                                        dtl.TaxExclusiveAmount = temp.TaxExclusiveTotalAmount;
                                        dtl.TaxExclusiveAmountLocal = temp.TaxExclusiveTotalAmountLocal;
                                        dtl.Bill = temp;
                                        taxableItems.Add(dtl);
                                    }
                                    else if (payForObject is PastAPDN)
                                    {
                                        APDNDetails dtl = new APDNDetails(session);
                                        var temp = payForObject as PastAPDN;
                                        dtl.TaxCode = temp.TaxCode;
                                        dtl.IsTaxInclusive = temp.IsTaxInclusive;
                                        dtl.TaxRate = temp.TaxRate;
                                        dtl.Amount = temp.TotalAmount;
                                        dtl.AmountLocal = temp.TotalAmountLocal;
                                        dtl.SubAmount = temp.SubtotalAmount;
                                        dtl.SubAmountLocal = temp.SubtotalAmountLocal;
                                        dtl.TaxAmount = temp.TaxTotalAmount;
                                        dtl.TaxAmountLocal = temp.TaxTotalAmountLocal;
                                        dtl.NetAmount = temp.NetTotalAmount;
                                        dtl.NetAmountLocal = temp.NetTotalAmountLocal;
                                        dtl.TaxExclusiveAmount = temp.TaxExclusiveTotalAmount;
                                        dtl.TaxExclusiveAmountLocal = temp.TaxExclusiveTotalAmountLocal;
                                        dtl.APDN = temp;
                                        taxableItems.Add(dtl);
                                    }
                                }

                                if (totalPayment > 0) result.AddRange(CreateDeferredTaxGLTransaction(session, doc, totalPayment, totalWTax, taxableItems));
                            }
                        }
                    }
                }
            }
            else if (PelriNo.Sys.GlobalData.CountryCode == "MY" || SystemData.GetSystemData<string>(session, "CountryCode", "MY") == "MY")
            {
                // For Malaysia, a document flagged as self-bearing withholding tax gets a
                // balancing pair of lines for its ROYALTY-10% withholding. This branch is reached
                // only when the PH condition above is false and either country source is MY.
                if(doc is ISelfBearWTax && (doc as ISelfBearWTax).IsSelfBearWTax)
                {
                    // Only a withholding code named ROYALTY-10% with a self-bear account
                    // configured is used. If none exists, or the document is not an IGLPosting,
                    // nothing is posted.
                    var wTax = session.Query<WTaxCodes>().Where(a => a.Code == "ROYALTY-10%" && a.SelfBearWTaxAccount != null).FirstOrDefault();
                    if (wTax != null && doc is IGLPosting gl)
                    {
                        var glAccount = wTax.SelfBearWTaxAccount;
                        // The withholding account follows the document's side: CreditableAccount
                        // for a debit document, PayableAccount otherwise.
                        var glWTaxAccount = doc.DRCR == DRCR.DR ? wTax.CreditableAccount : wTax.PayableAccount;

                        // Totals the withholding on every detail item that implements IWTax and
                        // uses a ROYALTY-10% code with a self-bear account; items with other codes
                        // do not contribute. Example: items withholding 10.00 and 15.00 give 25.00
                        // on each of the two lines.
                        var tempWTax = gl.DetailItems.OfType<IWTax>().Where(a => a.WTaxCode != null && a.WTaxCode.Code == "ROYALTY-10%" && a.WTaxCode.SelfBearWTaxAccount != null);
                        decimal totalWTaxAmount = tempWTax.Sum(a => a.WTaxAmount);
                        decimal totalWTaxLocalAmount = tempWTax.Sum(a => a.WTaxAmountLocal);

                        #region CreateTaxCompensationPosting
                        // Class info and table type come from the document, since these lines
                        // belong to no single item; SourceKey is likewise the document Id.
                        XPClassInfo ci = null;
                        ci = session.GetClassInfo(doc);
                        TableType tt = GLPostingHelper.GetTableTypeByClassInfo(ci);
                        Currencies currency = doc.Currency;
                        decimal currencyRate = doc.CurrencyRate;
                        // A multi-currency document's own currency and rate replace the header
                        // values when its currency is set.
                        if (doc is IMultiCurrency && (doc as IMultiCurrency).Currency != null)
                        {
                            currency = (doc as IMultiCurrency).Currency;
                            currencyRate = (doc as IMultiCurrency).CurrencyRate;
                        }

                        // Posting date falls back from the document's PostingDate to its TaxDate
                        // to DocDate, depending on which interfaces the document implements.
                        var wTaxTransaction = new GLTransaction(session)
                        {
                            Currency = currency,
                            CurrencyRate = currencyRate,
                            DocumentId = doc.Id,
                            TransactionDate = doc.DocDate,
                            PostingDate = doc is IPostingDate ? (doc as IPostingDate).PostingDate : doc is ITaxDate ? (doc as ITaxDate).TaxDate : doc.DocDate,
                            DocumentCode = doc.DocCode,
                            JournalType = doc.JournalType,
                            SourceKey = doc.Id,
                            GLAccount = glWTaxAccount,
                            Description = "SELF BORNE W/HOLDING TAX",
                            Department = doc.Department,
                            CostCentre = doc.CostCentre,
                            Project = doc.Project,
                            TransactionType = doc.TransactionType,
                            DocType = ci.TableName,
                            TableType = tt,
                            FromAccount = doc.GLAccount
                        };
                        // The withholding account takes the amount on the document's own side, and
                        // the self-bear line below takes the same amount on the opposite side.
                        wTaxTransaction.ApplyAmount(doc.DRCR, totalWTaxAmount, totalWTaxLocalAmount, false);
                        result.Add(wTaxTransaction);

                        var selfBearTransaction = new GLTransaction(session)
                        {
                            Currency = currency,
                            CurrencyRate = currencyRate,
                            DocumentId = doc.Id,
                            TransactionDate = doc.DocDate,
                            PostingDate = doc is IPostingDate? (doc as IPostingDate).PostingDate : doc is ITaxDate? (doc as ITaxDate).TaxDate : doc.DocDate,
                            DocumentCode = doc.DocCode,
                            JournalType = doc.JournalType,
                            SourceKey = doc.Id,
                            GLAccount = glAccount,
                            Description = "SELF BORNE W/HOLDING TAX",
                            Department = doc.Department,
                            CostCentre = doc.CostCentre,
                            Project = doc.Project,
                            TransactionType = doc.TransactionType,
                            DocType = ci.TableName,
                            TableType = tt,
                            FromAccount = doc.GLAccount
                        };
                        // Uses the same flip as elsewhere, posting the same foreign and local
                        // totals to the self-bear account on the side opposite the withholding
                        // line.
                        selfBearTransaction.ApplyAmount((DRCR)(((int)doc.DRCR + 1) % 2), totalWTaxAmount, totalWTaxLocalAmount, false);
                        result.Add(selfBearTransaction);
                        #endregion
                    }
                }
            }
            #endregion

            // Drops null entries, such as a base line CreateGLTransaction returned as null. It
            // also drops lines whose GLAccount is null, such as tax-code lines from
            // CreateDeferredTaxGLTransaction for a code without an account.
            var tempResult = result.Where(o => o != null && o.GLAccount != null);
            return tempResult.ToArray();
        }

        /// <summary>
        /// Builds the lines that close deferred VAT for one matched row. There is one line per
        /// deferred-VAT account on the document's side and one per tax code on the opposite side,
        /// each summing TaxAmount over taxItem. Items without a tax code are ignored. If none has
        /// one, or taxItem is empty, an empty list is returned without reaching taxItem.First().
        /// </summary>
        private static IEnumerable<GLTransaction> CreateDeferredTaxGLTransaction(Session session, IAccountDoc doc, decimal totalPayment, decimal totalWTax, IList<ITaxableAccountDetailItem> taxItem)
        {
            var result = new List<GLTransaction>();
            XPClassInfo ci = null;
            // Class info and table type come from the document itself, not from the taxable items.
            ci = session.GetClassInfo(doc);
            TableType tt = GLPostingHelper.GetTableTypeByClassInfo(ci);
            Currencies currency = doc.Currency;
            decimal currencyRate = doc.CurrencyRate;
            if (doc is IMultiCurrency && (doc as IMultiCurrency).Currency != null)
            {
                currency = (doc as IMultiCurrency).Currency;
                currencyRate = (doc as IMultiCurrency).CurrencyRate;
            }

            // Searches the session's objects to save for the first non-deleted detail of this
            // document. For a receipt that is a receipt detail; for anything else it is a payment
            // detail whose Payment has this document's Id. For a journal the payment-detail query
            // is used too, usually leaving detail null.
            object detail = null;
            if (doc is ARReceipt) detail = session.GetObjectsToSave().OfType<ReceiptDetail>().Where(o => !o.IsDeleted && o.Receipt.Id == doc.Id).FirstOrDefault();
            else detail = session.GetObjectsToSave().OfType<PaymentDetail>().Where(o => !o.IsDeleted && o.Payment.Id == doc.Id).FirstOrDefault();

            // SourceKey points at that detail line when one was found, otherwise at the document.
            Guid sourceKey = doc.Id;
            if (detail is IAccountDetailItem accountDetail) sourceKey = accountDetail.Id;

            // Groups by the tax code's deferred-VAT account, so several tax codes sharing one
            // account give a single line. Example: code X with tax 6.00 and 4.00 and code Y with
            // tax 10.00, both mapped to one account, give one 20.00 deferred line. Codes with no
            // account form one null group that falls back to the default accounts.
            var deferredVatGroups = taxItem.Where(o => o.TaxCode != null)
                                           .GroupBy(o => o.TaxCode.GLAccountDeferredVat)
                                           .Select(g => new { GLAccountDeferredVat = g.Key, TaxAmount = g.Sum(s => s.TaxAmount) });
            foreach (var group in deferredVatGroups)
            {
                decimal taxAmount = group.TaxAmount;
                // The local amount is the foreign tax times the document's rate, rounded to two
                // places through AdjustmentHelper.RoundUp; for example, 20.00 at rate 4.50 gives
                // 90.00.
                decimal taxAmountLocal = AdjustmentHelper.RoundUp(taxAmount * doc.CurrencyRate, 2, MidpointRounding.AwayFromZero);

                GLAccount deferredVatAccount;
                // Without a per-code deferred account, debit documents use the DeferredOutputVAT
                // default interface account and all others use DeferredInputVAT.
                if (group.GLAccountDeferredVat != null) deferredVatAccount = group.GLAccountDeferredVat;
                else if (doc.DRCR == DRCR.DR) deferredVatAccount = DefaultInterfaceAccounts.GetDIA(DIAType.DeferredOutputVAT, session);
                else deferredVatAccount = DefaultInterfaceAccounts.GetDIA(DIAType.DeferredInputVAT, session);
                // A missing account stops the whole posting with DeferredVATAccountNotDefined
                // rather than producing a line with no account.
                if (deferredVatAccount == null) throw new DeferredVATAccountNotDefined();

                // ReferenceNo is the code of the first taxable item's document. It is evaluated
                // only inside the loop, so it is never reached for an empty item list.
                var gl = new GLTransaction(session)
                {
                    Currency = currency,
                    CurrencyRate = currencyRate,
                    DocumentId = doc.Id,
                    TransactionDate = doc.DocDate,
                    PostingDate = doc is IPostingDate ? (doc as IPostingDate).PostingDate : doc is ITaxDate ? (doc as ITaxDate).TaxDate : doc.DocDate,
                    DocumentCode = doc.DocCode,
                    JournalType = doc.JournalType,
                    SourceKey = sourceKey,
                    GLAccount = deferredVatAccount,
                    Description = "TO CLOSE DEFERRED VAT",
                    ReferenceNo = taxItem.First().Doc.DocCode,
                    Department = doc.Department,
                    CostCentre = doc.CostCentre,
                    Project = doc.Project,
                    TransactionType = doc.TransactionType,
                    DocType = ci.TableName,
                    TableType = tt,
                    FromAccount = doc.GLAccount
                };
                // Deferred-VAT lines post on the document's side; the tax-code lines below post on
                // the opposite side.
                gl.ApplyAmount(doc.DRCR, taxAmount, taxAmountLocal, false);
                result.Add(gl);
            }

            // Groups by the tax code itself, giving one line per code that posts to the code's
            // GLAccount and carries the TaxCode. In the example above, X gives 10.00 and Y gives
            // 10.00.
            var taxCodeGroups = taxItem.Where(o => o.TaxCode != null)
                                       .GroupBy(o => o.TaxCode)
                                       .Select(g => new { TaxCode = g.Key, TaxAmount = g.Sum(s => s.TaxAmount) });
            foreach (var group in taxCodeGroups)
            {
                // Equivalent to a nonzero rate or a configured account. A zero-rate code needs an
                // account to get a line. A nonzero-rate code gets one even without an account, and
                // the caller's final filter then drops it.
                if (group.TaxCode.TaxRate != 0m || group.TaxCode.TaxRate == 0m && group.TaxCode.GLAccount != null)
                {
                    var gl = new GLTransaction(session)
                    {
                        Currency = currency,
                        CurrencyRate = currencyRate,
                        DocumentId = doc.Id,
                        TransactionDate = doc.DocDate,
                        PostingDate = doc is IPostingDate ? (doc as IPostingDate).PostingDate : doc is ITaxDate ? (doc as ITaxDate).TaxDate : doc.DocDate,
                        DocumentCode = doc.DocCode,
                        JournalType = doc.JournalType,
                        SourceKey = sourceKey,
                        GLAccount = group.TaxCode.GLAccount,
                        Description = "TO CLOSE DEFERRED VAT",
                        ReferenceNo = taxItem.First().Doc.DocCode,
                        Department = doc.Department,
                        CostCentre = doc.CostCentre,
                        Project = doc.Project,
                        TransactionType = doc.TransactionType,
                        DocType = ci.TableName,
                        TableType = tt,
                        FromAccount = doc.GLAccount,
                        TaxCode = group.TaxCode
                    };
                    DRCR drcr = (DRCR)(((int)doc.DRCR + 1) % 2);
                    // The local amount here is TaxAmount times the document's rate without
                    // rounding, unlike the rounded local amount on the deferred-VAT lines.
                    gl.ApplyAmount(drcr, group.TaxAmount, group.TaxAmount * doc.CurrencyRate, false);
                    result.Add(gl);
                }
            }

            return result;
        }
        
        /// <summary>
        /// Builds the base ledger line for one detail item. Returns null when both foreign and
        /// local amounts are zero, or when a withholding-matched receipt or payment line has no
        /// WTaxDate yet. For journals the item's LocalOneCentsDiff is overwritten before it is
        /// used.
        /// </summary>
        internal static GLTransaction CreateGLTransaction(Session session, IAccountDoc doc, IAccountDetailItem item)
        {
            // For enum values 0 and 1 this returns the other value, putting the line on the side
            // opposite the document's DRCR.
            DRCR drcr = (DRCR)(((int)doc.DRCR + 1) % 2);
            decimal amount, localAmount;

            #region Adjust OneCentsDiff
            // For journals the one-cent local difference is copied from the journal detail with
            // the same Id, negated when that detail has a credit local amount. Example: a detail
            // with CreditLocal 100.00 and LocalOneCentsDiff 0.01 sets the item's value to -0.01.
            var journal = doc as Journal;
            if (journal != null)
            {
                var jd = journal.Details.Where(o => o.Id == item.Id).FirstOrDefault();
                item.LocalOneCentsDiff = jd.CreditLocal > 0 ? -jd.LocalOneCentsDiff : jd.LocalOneCentsDiff;
            }
            #endregion

            // Taxable lines post net of tax unless the tax code is set to post the GST expense
            // into the same account.
            if (item is ITaxableAccountDetailItem)
            {
                ITaxableAccountDetailItem itc = (ITaxableAccountDetailItem)item;
                var taxCode = itc.TaxCode;
                // The negated conjunction is true when the description is BL, TXN43 or PT. Those
                // three and ESVT, together with PostGSTExpenseToSameAccount, keep the tax inside
                // this line's amount.
                if (taxCode != null && taxCode.PostGSTExpenseToSameAccount &&
                    (!(taxCode.TaxDescription != TaxDescription.BL &&
                    taxCode.TaxDescription != TaxDescription.TXN43 &&
                    taxCode.TaxDescription != TaxDescription.PT) ||
                    taxCode.TaxDescription == TaxDescription.ESVT))
                {
                    // The full net amount, tax included, goes to this line's account; only the
                    // local side gets the one-cent adjustment.
                    amount = itc.NetAmount;
                    localAmount = itc.NetAmountLocal + itc.LocalOneCentsDiff;
                }
                else
                {
                    // Tax is rounded to two places, midpoint away from zero, before being taken
                    // off the net. Example: net 106.00 with tax 6.005 gives tax 6.01 and an amount
                    // of 99.99. Local net 424.00, tax 24.004 and a one-cent diff of 0.01 give
                    // 424.00 − 24.00 + 0.01 = 400.01.
                    decimal taxAmount = Math.Round(itc.TaxAmount, 2, MidpointRounding.AwayFromZero);
                    decimal taxAmountLocal = Math.Round(itc.TaxAmountLocal, 2, MidpointRounding.AwayFromZero);
                    amount = itc.NetAmount - taxAmount;
                    localAmount = itc.NetAmountLocal - taxAmountLocal + itc.LocalOneCentsDiff;
                }
            }
            else
            {
                // Non-taxable lines use Amount and AmountLocal directly, again adding the one-cent
                // difference only on the local side.
                amount = item.Amount;
                localAmount = item.AmountLocal + item.LocalOneCentsDiff;
            }

            // A line is built if either amount is nonzero, so a zero foreign amount with a nonzero
            // local rounding difference still posts.
            if (amount != decimal.Zero || localAmount != decimal.Zero)
            {
                XPClassInfo ci = null;
                // Class info comes from the item when XAF marks its type as persistent, otherwise
                // from the document. It sets DocType and the table type checked below.
                ITypeInfo typeInfo = DevExpress.ExpressApp.XafTypesInfo.Instance.FindTypeInfo(item.GetType());
                if (typeInfo != null && typeInfo.IsPersistent) ci = session.GetClassInfo(item);
                else ci = session.GetClassInfo(doc);
                TableType tt = GLPostingHelper.GetTableTypeByClassInfo(ci);
                Currencies currency = doc.Currency;
                decimal currencyRate = doc.CurrencyRate;
                // Currency and rate come from the item when it carries its own currency, otherwise
                // from the document.
                if (item is IMultiCurrency && (item as IMultiCurrency).Currency != null)
                {
                    currency = (item as IMultiCurrency).Currency;
                    currencyRate = (item as IMultiCurrency).CurrencyRate;
                }

                // Marks that no withholding date was found; PostingDate below falls back to
                // DocDate while it is unchanged.
                DateTime postingDate = new DateTime(DateTime.Now.Year, 1, 1);

                // A receipt detail that withholding-tax matched data points to is posted at the
                // document's WTaxDate.
                if (doc is ARReceipt && tt == TableType.ReceiptDetails)
                {
                    var arData = session.QueryInTransaction<ARMatchedDataByWTax>().Where(a => a.ReceiptDetail == item).FirstOrDefault();
                    if (arData != null)
                    {
                        // With no WTaxDate the line is not posted and null is returned, which
                        // leaves CreateGLTransactions without a base line for this item.
                        if ((doc as IWTaxDate).WTaxDate == DateTime.MinValue) return null;
                        else postingDate = (doc as IWTaxDate).WTaxDate;
                    }
                }
                else if (doc is APPayment && tt == TableType.PaymentDetails)
                {
                    // Payment counterpart: only withholding-tax matches are checked, against the
                    // payment detail.
                    var apData = session.QueryInTransaction<APMatchedDataByWTax>().Where(a => a.PaymentDetail == item).FirstOrDefault();
                    if (apData != null)
                    {
                        if ((doc as IWTaxDate).WTaxDate == DateTime.MinValue) return null;
                        else postingDate = (doc as IWTaxDate).WTaxDate;
                    }
                }

                // PostingDate takes the document's PostingDate when it implements IPostingDate,
                // even over a found WTaxDate. Otherwise it takes the WTaxDate set above, and
                // failing that DocDate. Ref1 comes from IReferenceComplex or is empty.
                var gl = new GLTransaction(session)
                {
                    Currency = currency,
                    CurrencyRate = currencyRate,
                    DocumentId = doc.Id,
                    TransactionDate = doc.DocDate,
                    PostingDate = doc is IPostingDate ? (doc as IPostingDate).PostingDate : (postingDate != new DateTime(DateTime.Now.Year, 1, 1)) ? postingDate : doc.DocDate,
                    DocumentCode = doc.DocCode,
                    JournalType = doc.JournalType,
                    SourceKey = item.Id,
                    GLAccount = item.GLAccount,
                    Description = GLPostingHelper.GetDescription(doc, item),
                    ReferenceNo = string.IsNullOrWhiteSpace(item.ReferenceNo) ? doc.ReferenceNo : item.ReferenceNo,
                    Department = item.Department,
                    CostCentre = item.CostCentre,
                    Project = item.Project,
                    TransactionType = doc.TransactionType,
                    DocType = ci.TableName,
                    TableType = tt,
                    FromAccount = doc.GLAccount,
                    Ref1 = doc is IReferenceComplex ? (doc as IReferenceComplex).Ref1 : string.Empty
                };
                // Posts both amounts on the side opposite the document.
                gl.ApplyAmount(drcr, amount, localAmount, false);

                // When the line posts to the document's own account, FromAccount switches from the
                // document account to the IGLPostingFromAccount value.
                if (doc is IGLPostingFromAccount && item.GLAccount == doc.GLAccount) gl.FromAccount = (doc as IGLPostingFromAccount).FromAccount;
                if (item is IGLPostingDescription) gl.Description = (item as IGLPostingDescription).Description;
                if (item is IGLPostingDetailDescription) gl.DetailDescription = (item as IGLPostingDetailDescription).DetailDescription;
                if (item is IPostDatedCheque) gl.IsPostDatedCheque = (item as IPostDatedCheque).IsPostDatedCheque;
                if (item is ITaxableAccountDetailItem)
                {
                    ITaxableAccountDetailItem trc = (item as ITaxableAccountDetailItem);
                    gl.TaxCode = trc.TaxCode;
                }
                // Deposit lines use their GST reverse date and bounced-cheque lines their bounced
                // date, also marking the line as bounced. Either date replaces the one chosen in
                // the initializer.
                if (item is IDepositAccountDetailItem) gl.PostingDate = (item as IDepositAccountDetailItem).GSTReverseDate;
                else if (item is IBouncedChequeAccountDetailItem)
                {
                    gl.PostingDate = (item as IBouncedChequeAccountDetailItem).BouncedDate;
                    gl.IsBouncedCheque = true;
                }

                // Refund and forfeit documents are checked after the date rules above, so their
                // dates take precedence. A document that is both ends with the forfeit dates and
                // the refund code.
                if (item.Doc is IRefundAccount)
                {
                    gl.DocumentCode = (item.Doc as IRefundAccount).RefundCode;
                    gl.TransactionDate = (item.Doc as IRefundAccount).RefundDate;
                    gl.PostingDate = item.Doc is IPostingDate ? (item.Doc as IPostingDate).PostingDate : item.Doc.DocDate;
                }

                if (item.Doc is IForfeitAccount)
                {
                    gl.TransactionDate = (item.Doc as IForfeitAccount).ForfeitDate;
                    gl.PostingDate = item.Doc is IPostingDate ? (item.Doc as IPostingDate).PostingDate : item.Doc.DocDate;
                }
                return gl;
            }
            else return null;
        }
    }
}
