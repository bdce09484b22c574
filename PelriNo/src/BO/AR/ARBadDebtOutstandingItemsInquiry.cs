/*
 * Builds the list of receivable items still open for bad-debt relief: taxable invoice lines, past
 * invoices, debit note lines, past debit notes and AR journal lines within a date range.
 * RefreshDataCore gets these candidates from Inquiry. It then lowers each row's document-level
 * balance by amounts paid, as returned by KnockOffHelper, plus earlier reliefs from
 * GetARBadDebtReliefSummary. It lowers each row's line-level balance by earlier reliefs per line
 * from GetARBadDebtReliefDetails. Relief entries in the journal given by DocumentId are left out,
 * so the document being edited does not count against itself. Rows with nothing left at either
 * level are dropped, and the rest are loaded as AccountOutstandingItem objects into
 * _OutstandingItems.
 */
using DevExpress.Xpo;
using PelriNo.BO;
using PelriNo.BO.AR;
using PelriNo.BO.GL;
using PelriNo.BO.SharedPart;
using PelriNo.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// Marked NonPersistent so XPO keeps no table for it; the results exist only in memory, in
    /// _OutstandingItems.
    /// </summary>
    [NonPersistent]
    public class ARBadDebtOutstandingItemsInquiry : BadDebtOutstandingItemsInquiry
    {
        public ARBadDebtOutstandingItemsInquiry(Session session) : base(session)
        {
        }
        public ARBadDebtOutstandingItemsInquiry(Session session, DateTime date, Guid companyId, Guid currentDocumentId) : base(session, date, companyId, currentDocumentId)
        {
        }
        /// <summary>
        /// Order matters: both deduction passes must run before the positive-balance filter, and
        /// the filter must run before objects are loaded, so fully settled rows are never fetched
        /// from the session.
        /// </summary>
        protected override void RefreshDataCore()
        {
            // Stays Guid.Empty when no company is chosen; the journal-line queries treat Empty as
            // any account.
            Guid debtorGLAccountId = Guid.Empty;
            if (CompanyId != Guid.Empty)
            {
                // Journal lines are matched to a debtor only through its GL account, so that
                // account is looked up here; FirstOrDefault yields Guid.Empty when nothing
                // matches.
                debtorGLAccountId = new XPQuery<Debtors>(Session).Where(o => o.Id == CompanyId && o.GLAccount != null).Select(o => o.GLAccount.Id).FirstOrDefault();
            }
            List<InqueryResult> originalOutstanding = Inquiry(debtorGLAccountId);
            // Seeds the per-document deduction with amounts already paid, keyed by the document
            // paid for; ToDictionary throws if the helper returns the same PayForId twice.
            Dictionary<Guid, decimal> reliefDic = KnockOffHelper.GetAllReceivableSummary(Session, DocumentId).ToDictionary(o => o.PayForId, o => o.TotalPaid);
            ReliefSummary[] reliefSummaries = GetARBadDebtReliefSummary(Session, debtorGLAccountId, DocumentId);
            ReliefDetailResult[] reliefDetails = GetARBadDebtReliefDetails(Session, debtorGLAccountId, DocumentId);
            // Merges earlier reliefs into the same map, so each key holds paid plus relieved.
            // Example: receipts of 300 and a prior relief of 200 on one invoice give 500.
            foreach (ReliefSummary reliefSummary in reliefSummaries)
            {
                if (!reliefDic.ContainsKey(reliefSummary.KnockoffRefId))
                    reliefDic[reliefSummary.KnockoffRefId] = reliefSummary.TotalReliefAmount;
                else
                    reliefDic[reliefSummary.KnockoffRefId] += reliefSummary.TotalReliefAmount;
            }
            foreach (Guid knockoffId in reliefDic.Keys)
            {
                // All line rows of one invoice or debit note share the header id as their key, so
                // each of them gets the same deduction, and Outstanding stays a document-level
                // figure repeated on every line. Keys with no matching row are ignored.
                List<InqueryResult> found = originalOutstanding.Where(o => o.KnockoffRefId == knockoffId).ToList();
                foreach (InqueryResult inqueryResult in found)
                {
                    // Example: an invoice with DueAmount 1000 and 500 in the map leaves both of
                    // its line rows at Outstanding 500.
                    inqueryResult.Outstanding -= reliefDic[knockoffId];
                }
            }
            // Line-level pass: earlier reliefs are summed per source line and taken off that
            // line's own amount. Example: a line with NetAmount 600, relieved by 150 and then 50,
            // keeps ItemOutstanding 400.
            foreach (Guid detailItemId in reliefDetails.Select(o => o.DetailItemId).Distinct())
            {
                decimal reliefTotal = reliefDetails.Where(o => o.DetailItemId == detailItemId).Sum(o => o.ReliefAmount);
                // Find returns only the first row with this id; relief for a line that Inquiry did
                // not return finds nothing and is skipped.
                InqueryResult found = originalOutstanding.Find(o => o.DetailItemId == detailItemId);
                if (found != null) found.ItemOutstanding -= reliefTotal;
            }
            // A row stays only if both its document and its line still have a positive balance;
            // zero or negative means nothing is left to relieve.
            originalOutstanding = originalOutstanding.Where(o => o.Outstanding > 0 && o.ItemOutstanding > 0).ToList();

            List<AccountOutstandingItem> outstandingItems = new List<AccountOutstandingItem>();
            foreach (InqueryResult outstanding in originalOutstanding)
            {
                // Types implementing ITaxableAccountPastDoc are loaded by document id and serve as
                // both document and item. Types implementing ITaxableAccountDetailItem are loaded
                // by line id, and their parent Doc becomes the document. A type matching neither
                // interface is left out without notice.
                if (typeof(ITaxableAccountPastDoc).IsAssignableFrom(outstanding.ObjectType))
                {
                    ITaxableAccountPastDoc doc = (ITaxableAccountPastDoc)Session.GetObjectByKey(outstanding.ObjectType, outstanding.DocId);
                    outstandingItems.Add(new AccountOutstandingItem(doc, doc, outstanding.Outstanding, outstanding.ItemOutstanding));
                }
                else if (typeof(ITaxableAccountDetailItem).IsAssignableFrom(outstanding.ObjectType))
                {
                    ITaxableAccountDetailItem doc = (ITaxableAccountDetailItem)Session.GetObjectByKey(outstanding.ObjectType, outstanding.DetailItemId);
                    outstandingItems.Add(new AccountOutstandingItem((IAccountDoc)doc.Doc, doc, outstanding.Outstanding, outstanding.ItemOutstanding));
                }
            }
            // Replaces any earlier result as a whole instead of merging into it.
            _OutstandingItems = outstandingItems;
        }

        /// <summary>
        /// Sums earlier relief per knock-off key across five source kinds, with keys that match
        /// those from Inquiry: invoice and debit note headers, the past documents themselves, and
        /// single journal lines. RefreshDataCore reads only TotalReliefAmount. Each query leaves
        /// out reliefs posted in currentBadDebtReliefJournalId unless that id is Empty. It also
        /// narrows by CompanyId, or by glaccountId for journal lines, unless those are Empty.
        /// </summary>
        private ReliefSummary[] GetARBadDebtReliefSummary(Session session, Guid glaccountId, Guid currentBadDebtReliefJournalId)
        {
            // Relief against an invoice line is grouped under the invoice header, not the line,
            // matching the document-level key.
            ReliefSummary[] reliefSummariesFromInvoice = session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
            && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
                && o.FromInvoiceDetail != null
                && (CompanyId == Guid.Empty || o.FromInvoiceDetail.Invoice.Debtor.Id == CompanyId))
                .GroupBy(o => o.FromInvoiceDetail.Invoice.Id)
                .Select(g => new ReliefSummary
                {
                    KnockoffRefId = g.Key,
                    TotalReliefAmount = g.Sum(m => m.ReliefAmount),
                    TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
                    TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
                }).ToArray();

            ReliefSummary[] reliefSummariesFromPastInvoice = session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
            && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
                && o.FromPastInvoice != null
                && (CompanyId == Guid.Empty || o.FromPastInvoice.Debtor.Id == CompanyId))
                .GroupBy(o => o.FromPastInvoice.Id)
                .Select(g => new ReliefSummary
                {
                    KnockoffRefId = g.Key,
                    TotalReliefAmount = g.Sum(m => m.ReliefAmount),
                    TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
                    TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
                }).ToArray();

            ReliefSummary[] reliefSummariesFromARDN = session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
            && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
                && o.FromARDNDetail != null
                && (CompanyId == Guid.Empty || o.FromARDNDetail.ARDN.Debtor.Id == CompanyId))
                .GroupBy(o => o.FromARDNDetail.ARDN.Id)
                .Select(g => new ReliefSummary
                {
                    KnockoffRefId = g.Key,
                    TotalReliefAmount = g.Sum(m => m.ReliefAmount),
                    TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
                    TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
                }).ToArray();

            ReliefSummary[] reliefSummariesFromPastARDN = session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
            && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
                && o.FromPastARDN != null
                && (CompanyId == Guid.Empty || o.FromPastARDN.Debtor.Id == CompanyId))
                .GroupBy(o => o.FromPastARDN.Id)
                .Select(g => new ReliefSummary
                {
                    KnockoffRefId = g.Key,
                    TotalReliefAmount = g.Sum(m => m.ReliefAmount),
                    TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
                    TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
                }).ToArray();

            // Journal lines are narrowed by GL account rather than by debtor, and each line is its
            // own group.
            ReliefSummary[] reliefSummariesFromGLEntry = session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
            && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
                && o.FromJournalDetail != null
                && (glaccountId == Guid.Empty || o.FromJournalDetail.GLAccount.Id == glaccountId))
                .GroupBy(o => o.FromJournalDetail.Id)
                .Select(g => new ReliefSummary
                {
                    KnockoffRefId = g.Key,
                    TotalReliefAmount = g.Sum(m => m.ReliefAmount),
                    TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
                    TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
                }).ToArray();
            // Results from different sources are not merged here; RefreshDataCore adds them up per
            // key.
            return reliefSummariesFromInvoice.Concat(reliefSummariesFromPastInvoice)
                .Concat(reliefSummariesFromARDN)
                .Concat(reliefSummariesFromPastARDN)
                .Concat(reliefSummariesFromGLEntry)
                .ToArray();
        }

        /// <summary>
        /// Uses the same five sources and filters as the summary, but returns one row per relief
        /// entry without grouping, keyed by source line, so RefreshDataCore can total them per
        /// line. Past documents have no lines, so their own id fills both positions.
        /// </summary>
        private ReliefDetailResult[] GetARBadDebtReliefDetails(Session session, Guid glaccountId, Guid currentBadDebtReliefJournalId)
        {
            ReliefDetailResult[] reliefSummariesFromInvoice = session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
            && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
                && o.FromInvoiceDetail != null
                && (CompanyId == Guid.Empty || o.FromInvoiceDetail.Invoice.Debtor.Id == CompanyId))
                .Select(o => new ReliefDetailResult(o.FromInvoiceDetail.Id, o.FromInvoiceDetail.Invoice.Id, o.ReliefAmount, o.ReliefAmountLocal))
                .ToArray();

            ReliefDetailResult[] reliefSummariesFromPastInvoice = session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
            && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
                && o.FromPastInvoice != null
                && (CompanyId == Guid.Empty || o.FromPastInvoice.Debtor.Id == CompanyId))
                .Select(o => new ReliefDetailResult(o.FromPastInvoice.Id, o.FromPastInvoice.Id, o.ReliefAmount, o.ReliefAmountLocal))
                .ToArray();

            ReliefDetailResult[] reliefSummariesFromARDN = session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
            && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
                && o.FromARDNDetail != null
                && (CompanyId == Guid.Empty || o.FromARDNDetail.ARDN.Debtor.Id == CompanyId))
                .Select(o => new ReliefDetailResult(o.FromARDNDetail.Id, o.FromARDNDetail.ARDN.Id, o.ReliefAmount, o.ReliefAmountLocal))
                .ToArray();

            ReliefDetailResult[] reliefSummariesFromPastARDN = session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
            && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
                && o.FromPastARDN != null
                && (CompanyId == Guid.Empty || o.FromPastARDN.Debtor.Id == CompanyId))
                .Select(o => new ReliefDetailResult(o.FromPastARDN.Id, o.FromPastARDN.Id, o.ReliefAmount, o.ReliefAmountLocal))
                .ToArray();

            ReliefDetailResult[] reliefSummariesFromGLEntry = session.Query<BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
            && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
                && o.FromJournalDetail != null
                && (glaccountId == Guid.Empty || o.FromJournalDetail.GLAccount.Id == glaccountId))
                .Select(o => new ReliefDetailResult(o.FromJournalDetail.Id, o.JournalDetail.Id, o.ReliefAmount, o.ReliefAmountLocal))
                .ToArray();

            return reliefSummariesFromInvoice.Concat(reliefSummariesFromPastInvoice)
                .Concat(reliefSummariesFromARDN)
                .Concat(reliefSummariesFromPastARDN)
                .Concat(reliefSummariesFromGLEntry)
                .ToArray();
        }

        /// <summary>
        /// Collects candidate rows from five sources, each ordered by date and then document code.
        /// The combined list follows source order (invoices, past invoices, debit notes, past debit
        /// notes, journal lines), not one overall date order. Each source requires a date within
        /// _FromDate to _ToDate inclusive, a positive amount, a tax code with a positive rate or
        /// tax amount, and a document that is not cancelled.
        /// </summary>
        private List<InqueryResult> Inquiry(Guid debtorGLAccountId)
        {
            // One row per taxable invoice line: the document-level figure is the invoice's
            // DueAmount and the line-level figure is the line's NetAmount, so an invoice with two
            // taxed lines yields two rows with the same DueAmount.
            List<InqueryResult> invoiceOutstandings = new XPQuery<InvoiceDetails>(Session)
                .Where(o => o.Invoice.TaxDate <= _ToDate
                && o.Invoice.TaxDate >= _FromDate
                && (CompanyId == Guid.Empty || o.Invoice.Debtor.Id == CompanyId)
                && o.GLAccount != null
                && o.NetAmount > 0
                && o.TaxCode != null
                && (o.TaxRate > 0 || o.TaxAmount > 0)
                && (o.Invoice.IsCancelled == false)
                )
                .OrderBy(o => o.Invoice.TaxDate)
                .ThenBy(o => o.Invoice.DocCode)
                .Select(o => new InqueryResult(typeof(InvoiceDetails), o.Id, o.Invoice.Id, o.Invoice.Id, o.Invoice.DueAmount, o.NetAmount))
                .ToList();

            // Past invoices have no lines, so the document id fills every id position and
            // DueAmount serves as both balances; the debtor's GL account stands in for a line
            // account.
            List<InqueryResult> pastInvoiceOutstandings = new XPQuery<PastInvoices>(Session)
            .Where(o => o.TaxDate <= _ToDate
            && o.TaxDate >= _FromDate
            && (CompanyId == Guid.Empty || o.Debtor.Id == CompanyId)
            && o.Debtor.GLAccount != null
            && o.DueAmount > 0
            && o.TaxCode != null
            && (o.TaxRate > 0 || o.TaxTotalAmount > 0)
            && (o.IsCancelled == false)
            )
            .OrderBy(o => o.TaxDate)
            .ThenBy(o => o.DocCode)
            .Select(o => new InqueryResult(typeof(PastInvoices), o.Id, o.Id, o.Id, o.DueAmount, o.DueAmount))
            .ToList();

            // Debit note lines mirror invoice lines: header DueAmount at document level, line
            // NetAmount at line level.
            List<InqueryResult> ardnOutstandings = new XPQuery<ARDNDetails>(Session)
            .Where(o => o.ARDN.TaxDate <= _ToDate
            && o.ARDN.TaxDate >= _FromDate
            && (CompanyId == Guid.Empty || o.ARDN.Debtor.Id == CompanyId)
            && o.GLAccount != null
            && o.NetAmount > 0
            && o.TaxCode != null
            && (o.TaxRate > 0 || o.TaxAmount > 0)
            && (o.ARDN.IsCancelled == false))
            .OrderBy(o => o.ARDN.TaxDate)
            .ThenBy(o => o.ARDN.DocCode)
            .Select(o => new InqueryResult(typeof(ARDNDetails), o.Id, o.ARDN.Id, o.ARDN.Id, o.ARDN.DueAmount, o.NetAmount))
            .ToList();

            // Past debit notes mirror past invoices, with one row per document and DueAmount as
            // both balances.
            List<InqueryResult> pastardnOutstandings = new XPQuery<PastARDN>(Session)
            .Where(o => o.TaxDate <= _ToDate
            && o.TaxDate >= _FromDate
            && (CompanyId == Guid.Empty || o.Debtor.Id == CompanyId)
            && o.Debtor.GLAccount != null
            && o.DueAmount > 0
            && o.TaxCode != null
            && (o.TaxRate > 0 || o.TaxTotalAmount > 0)
            && (o.IsCancelled == false))
            .OrderBy(o => o.TaxDate)
            .ThenBy(o => o.DocCode)
            .Select(o => new InqueryResult(typeof(PastARDN), o.Id, o.Id, o.Id, o.DueAmount, o.DueAmount))
            .ToList();

            // Journal lines count only when posted to an AR-type account with a positive foreign
            // net debit. The line's own id is the knock-off key, so each line stands alone, with
            // NetDebitForeign as both balances. The journal's DocDate takes the place of a tax
            // date.
            List<InqueryResult> glEntryOutstandings = new XPQuery<JournalDetail>(Session)
             .Where(o => o.Journal.DocDate <= _ToDate
            && o.Journal.DocDate >= _FromDate
            && (debtorGLAccountId == Guid.Empty || o.GLAccount.Id == debtorGLAccountId)
            && o.GLAccount != null
            && o.GLAccount.SACode == Common.SAType.AR
            && o.NetDebitForeign > 0
            && o.TaxCode != null
            && (o.TaxRate > 0 || o.TaxDebit > 0)
            && (o.Journal.IsCancelled == false)
                )
             .OrderBy(o => o.Journal.DocDate)
             .ThenBy(o => o.Journal.DocCode)
             .Select(o => new InqueryResult(typeof(JournalDetail), o.Id, o.Journal.Id, o.Id, o.NetDebitForeign, o.NetDebitForeign))
             .ToList();

            return invoiceOutstandings.Concat(pastInvoiceOutstandings)
                .Concat(ardnOutstandings)
                .Concat(pastardnOutstandings)
                .Concat(glEntryOutstandings).ToList();
        }
    }
}
