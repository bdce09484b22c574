/*
 * Lists taxable payable items that still have an amount outstanding after payments and bad debt
 * relief, for one creditor or, with no company set, for every creditor. RefreshDataCore first
 * gathers candidate rows from Inquiry. The rows come from bill lines, bills with removed goods,
 * past bills, APDN lines, past APDNs and journal lines, and each carries a document-level balance
 * and an item-level balance. Payments from KnockOffHelper plus earlier relief totals from
 * GetAPBadDebtReliefSummary are taken off the document-level balance, and per-item relief from
 * GetAPBadDebtReliefDetails is taken off the item-level balance. Rows still positive in both are
 * loaded from the session and stored in _OutstandingItems.
 */
using DevExpress.Xpo;
using PelriNo.BO.AP;
using PelriNo.BO.SharedPart;
using PelriNo.Common;
using PelriNo.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelriNo.BO.AR
{
    /// <summary>
    /// XPO never stores this class. It only computes results in memory from the inherited date
    /// range, CompanyId and DocumentId.
    /// </summary>
    [NonPersistent]
    public class APBadDebtOutstandingItemsInquiry : BadDebtOutstandingItemsInquiry
    {
        public APBadDebtOutstandingItemsInquiry(Session session) : base(session) { }

        public APBadDebtOutstandingItemsInquiry(Session session, DateTime date, Guid companyId, Guid currentDocumentId) : base(session, date, companyId, currentDocumentId) { }

        /// <summary>
        /// Order matters: every deduction must be applied before the positive-balance filter, and
        /// entities are loaded only for the rows that survive it.
        /// </summary>
        protected override void RefreshDataCore()
        {
            // With no company chosen, the GL account id stays Guid.Empty. Otherwise it is the
            // first GL account linked to that creditor, which is used to filter journal lines.
            var creditorGLAccountId = CompanyId != Guid.Empty ?
           Session.Query<Creditors>().Where(o => o.Id == CompanyId && o.GLAccount != null).Select(o => o.GLAccount.Id).FirstOrDefault() : Guid.Empty;

            var gstInquiry = Inquiry(creditorGLAccountId);

            // Payments per document, keyed by PayForId and matched against each row's
            // KnockoffRefId below. ToDictionary throws if two summaries share a PayForId.
            var r = KnockOffHelper.GetAllPayableSummary(Session, DocumentId).ToDictionary(o => o.PayForId, o => o.TotalPaid);
            var badDebtReliefDetails = GetAPBadDebtReliefDetails(Session, creditorGLAccountId, DocumentId);
            var badDebtReliefSummary = GetAPBadDebtReliefSummary(Session, creditorGLAccountId, DocumentId);
            // Earlier relief counts as settled, so it is added to the paid total for the same key.
            // Relief against bill lines and relief against the whole bill both use the bill id, so
            // they accumulate under one key.
            foreach (var item in badDebtReliefSummary)
            {
                // A key with relief but no payment starts from its relief alone.
                if (!r.ContainsKey(item.KnockoffRefId)) { r[item.KnockoffRefId] = item.TotalReliefAmount; }
                else { r[item.KnockoffRefId] += item.TotalReliefAmount; }
            }
            foreach (var knockoffId in r.Keys)
            {
                // Every row sharing the key gets the full deduction, so each line of one bill
                // carries the bill-level balance, not a share of it.
                var inquiryByKnockoffIds = gstInquiry.Where(o => o.KnockoffRefId == knockoffId).ToList();
                foreach (var item in inquiryByKnockoffIds)
                {
                    // Example: a bill with DueAmount 1000 and no removed goods, paid 300 with 100
                    // relieved elsewhere, leaves each of its line rows with Outstanding 600.
                    item.Outstanding -= r[knockoffId];
                    // Rows for a bill with removed goods started at AssessedAmount plus DueAmount.
                    // If the deductions leave exactly the assessed amount, the balance is zeroed
                    // so the filter below drops the row.
                    if (typeof(BillDetails).IsAssignableFrom(item.ObjectType))
                    {
                        var billDetail = (BillDetails)Session.GetObjectByKey(item.ObjectType, item.DetailItemId);
                        if (billDetail.Bill.K1GoodsRemoved != null)
                        {
                            // Example: assessed 200, due 1000, paid 1000 gives 1200 - 1000 = 200,
                            // and 200 - 200 is 0, so Outstanding becomes 0.
                            if (item.Outstanding - billDetail.Bill.K1GoodsRemoved.AssessedAmount == 0)
                                item.Outstanding = 0;
                        }
                    }
                    else if (typeof(Bills).IsAssignableFrom(item.ObjectType))
                    {
                        // Rows built from Bills carry the bill id as DocId, so the bill itself is
                        // loaded here.
                        var bill = (Bills)Session.GetObjectByKey(item.ObjectType, item.DocId);
                        if (bill.K1GoodsRemoved != null)
                        {
                            if (item.Outstanding - bill.K1GoodsRemoved.AssessedAmount == 0)
                                item.Outstanding = 0;
                        }
                    }
                }
            }
            // Per-item relief reduces ItemOutstanding instead. All relief lines for one
            // DetailItemId are summed first.
            foreach (var detailItemId in badDebtReliefDetails.Select(o => o.DetailItemId).Distinct())
            {
                // Example: relief lines of 30 and 20 for the same item take 50 off.
                var amount = badDebtReliefDetails.Where(o => o.DetailItemId == detailItemId).Sum(o => o.ReliefAmount);
                // Find returns only the first row with this id, so only that row is reduced. Ids
                // with no matching row are ignored.
                var item = gstInquiry.Find(o => o.DetailItemId == detailItemId);

                if (item != null) item.ItemOutstanding -= amount;
            }
            // A row survives only if both balances stay positive, so zero or negative in either
            // removes it.
            gstInquiry = gstInquiry.Where(o => o.Outstanding > 0 && o.ItemOutstanding > 0).ToList();
            // The first type check that matches wins, and a row whose ObjectType matches none of
            // the three is left out.
            var result = new List<AccountOutstandingItem>();
            foreach (var item in gstInquiry)
            {
                if (typeof(ITaxableAccountPastDoc).IsAssignableFrom(item.ObjectType))
                {
                    var doc = (ITaxableAccountPastDoc)Session.GetObjectByKey(item.ObjectType, item.DocId);
                    result.Add(new AccountOutstandingItem(doc, doc, item.Outstanding, item.ItemOutstanding));
                }
                else if (typeof(ITaxableAccountDetailItem).IsAssignableFrom(item.ObjectType))
                {
                    // Detail items are reported against their parent document through Doc, with
                    // the item itself as the second argument.
                    var itm = (ITaxableAccountDetailItem)Session.GetObjectByKey(item.ObjectType, item.DetailItemId);
                    result.Add(new AccountOutstandingItem((IAccountDoc)itm.Doc, itm, item.Outstanding, item.ItemOutstanding));
                }
                else if (typeof(Bills).IsAssignableFrom(item.ObjectType))
                {
                    var bill = (Bills)Session.GetObjectByKey(item.ObjectType, item.DocId);
                    result.Add(new AccountOutstandingItem(bill, bill, item.Outstanding, item.ItemOutstanding));
                }
            }

            // Replaces the previous result as a whole; nothing from an earlier refresh is kept.
            _OutstandingItems = result;
        }

        /// <summary>
        /// Totals earlier relief per knock-off key, with one grouped query per source kind. Each
        /// query needs a relief header with a journal. When an id is given, it also skips relief
        /// posted in that journal, so the journal being edited does not count its own amounts.
        /// Documents are filtered by creditor; journal lines are filtered by GL account instead.
        /// </summary>
        private ReliefSummary[] GetAPBadDebtReliefSummary(Session session, Guid glaccountId, Guid currentBadDebtReliefJournalId)
        {
            // Relief against bill lines is rolled up to the bill id so that it matches the
            // bill-level key used by the inquiry rows.
            var itemBillSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
         && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
          && o.FromBillDetail != null
         && (CompanyId == Guid.Empty || o.FromBillDetail.Bill.Creditor.Id == CompanyId))
    .GroupBy(o => o.FromBillDetail.Bill.Id)
  .Select(g => new ReliefSummary
  {
      KnockoffRefId = g.Key,
      TotalReliefAmount = g.Sum(m => m.ReliefAmount),
      TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
      TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
  }).ToArray();

            var itemSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId) && o.FromBill != null && (CompanyId == Guid.Empty || o.FromBill.Creditor.Id == CompanyId))
    .GroupBy(o => o.FromBill.Id)
  .Select(g => new ReliefSummary
  {
      KnockoffRefId = g.Key,
      TotalReliefAmount = g.Sum(m => m.ReliefAmount),
      TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
      TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
  }).ToArray();

            var itemPastBillSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId) && o.FromPastBill != null
           && (CompanyId == Guid.Empty || o.FromPastBill.Creditor.Id == CompanyId))
    .GroupBy(o => o.FromPastBill.Id)
  .Select(g => new ReliefSummary
  {
      KnockoffRefId = g.Key,
      TotalReliefAmount = g.Sum(m => m.ReliefAmount),
      TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
      TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
  }).ToArray();


            // Relief against APDN lines is likewise rolled up to the APDN id.
            var itemAPDNSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId) && o.FromAPDNDetail != null && (CompanyId == Guid.Empty || o.FromAPDNDetail.APDN.Creditor.Id == CompanyId))
    .GroupBy(o => o.FromAPDNDetail.APDN.Id)
  .Select(g => new ReliefSummary
  {
      KnockoffRefId = g.Key,
      TotalReliefAmount = g.Sum(m => m.ReliefAmount),
      TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
      TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
  }).ToArray();

            var itemPastAPDNSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId) && o.FromPastAPDN != null
          && (CompanyId == Guid.Empty || o.FromPastAPDN.Creditor.Id == CompanyId))
    .GroupBy(o => o.FromPastAPDN.Id)
  .Select(g => new ReliefSummary
  {
      KnockoffRefId = g.Key,
      TotalReliefAmount = g.Sum(m => m.ReliefAmount),
      TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
      TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
  }).ToArray();

            //Dr. Other debtors account
            var otherDebtorSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId) && o.FromJournalDetail != null && (glaccountId == Guid.Empty || o.FromJournalDetail.GLAccount.Id == glaccountId))
    .GroupBy(o => o.FromJournalDetail.Id)
  .Select(g => new ReliefSummary
  {
      KnockoffRefId = g.Key,
      TotalReliefAmount = g.Sum(m => m.ReliefAmount),
      TotalReliefAmountLocal = g.Sum(m => m.ReliefAmountLocal),
      TotalReliefTaxAmountLocal = g.Sum(m => m.ReliefTaxAmountLocal)
  }).ToArray();
            // The arrays are concatenated without merging, so one key may appear more than once;
            // RefreshDataCore adds the duplicates together.
            var summaries =
                itemBillSummaries
                .Concat(itemSummaries)
                 .Concat(itemPastBillSummaries)
                  .Concat(itemAPDNSummaries)
                   .Concat(itemPastAPDNSummaries)
                    .Concat(otherDebtorSummaries)
                .ToArray();
            return summaries;
        }

        /// <summary>
        /// Applies the same six filters as the summary method but without grouping, giving one
        /// entry per relief line. Each entry holds the item id, then the document id, then the
        /// relief amounts.
        /// </summary>
        private ReliefDetailResult[] GetAPBadDebtReliefDetails(Session session, Guid glaccountId, Guid currentBadDebtReliefJournalId)
        {
            var itemBillSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null
         && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId)
          && o.FromBillDetail != null
         && (CompanyId == Guid.Empty || o.FromBillDetail.Bill.Creditor.Id == CompanyId)).Select(o => new ReliefDetailResult(o.FromBillDetail.Id, o.FromBillDetail.Bill.Id, o.ReliefAmount, o.ReliefAmountLocal)).ToArray();
            // Whole-bill relief uses the bill id as both ids, so it lines up with the bill's own
            // row from Inquiry.
            var itemSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId) && o.FromBill != null && (CompanyId == Guid.Empty || o.FromBill.Creditor.Id == CompanyId)).Select(o => new ReliefDetailResult(o.FromBill.Id, o.FromBill.Id, o.ReliefAmount, o.ReliefAmountLocal)).ToArray();
            var itemPastBillSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId) && o.FromPastBill != null
           && (CompanyId == Guid.Empty || o.FromPastBill.Creditor.Id == CompanyId)).Select(o => new ReliefDetailResult(o.FromPastBill.Id, o.FromPastBill.Id, o.ReliefAmount, o.ReliefAmountLocal)).
        ToArray();
            var itemAPDNSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId) && o.FromAPDNDetail != null && (CompanyId == Guid.Empty || o.FromAPDNDetail.APDN.Creditor.Id == CompanyId)).Select(o => new ReliefDetailResult(o.FromAPDNDetail.Id, o.FromAPDNDetail.APDN.Id, o.ReliefAmount, o.ReliefAmountLocal)).
        ToArray();
            var itemPastAPDNSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId) && o.FromPastAPDN != null
          && (CompanyId == Guid.Empty || o.FromPastAPDN.Creditor.Id == CompanyId)).Select(o => new ReliefDetailResult(o.FromPastAPDN.Id, o.FromPastAPDN.Id, o.ReliefAmount, o.ReliefAmountLocal)).
        ToArray();
            //Dr. Other debtors account
            var otherDebtorSummaries = session.Query<GL.BadDebtReliefDetail>().Where(o => o.BadDebtRelief != null && o.BadDebtRelief.Journal != null && (currentBadDebtReliefJournalId == Guid.Empty || o.BadDebtRelief.Journal.Id != currentBadDebtReliefJournalId) && o.FromJournalDetail != null && (glaccountId == Guid.Empty || o.FromJournalDetail.GLAccount.Id == glaccountId)).Select(o => new ReliefDetailResult(o.FromJournalDetail.Id, o.FromJournalDetail.Id, o.ReliefAmount, o.ReliefAmountLocal)).
        ToArray();
            // Returned unaggregated; RefreshDataCore sums the entries per DetailItemId itself.
            var items = itemBillSummaries
                .Concat(itemSummaries)
                 .Concat(itemPastBillSummaries)
                  .Concat(itemAPDNSummaries)
                   .Concat(itemPastAPDNSummaries)
                    .Concat(otherDebtorSummaries).ToArray();
            return items;
        }

        /// <summary>
        /// Collects candidate rows that are dated from _FromDate to _ToDate inclusive, not
        /// cancelled, and have a tax code with a positive rate or tax amount. Each row records its
        /// class, the line id, and the document id twice (the line id for journal lines). It then
        /// holds a document-level amount and an item-level amount, which RefreshDataCore reduces as
        /// Outstanding and ItemOutstanding.
        /// </summary>
        private List<InqueryResult> Inquiry(Guid creditorGLAccountId)
        {
            // Bill lines need a GL account and a positive NetAmount, and TaxDescription value 4 is
            // excluded. The document amount is the bill's DueAmount, plus the assessed amount when
            // goods were removed, and the item amount is the line's NetAmount.
            var billDetails = Session.Query<BillDetails>()
             .Where(o => o.Bill.DocDate <= _ToDate
            && o.Bill.DocDate >= _FromDate
            && (CompanyId == Guid.Empty || o.Bill.Creditor.Id == CompanyId)
            && o.GLAccount != null && o.NetAmount > 0
            // Purchase Code
            && o.TaxCode != null && ((int)o.TaxCode.TaxDescription) != 4
            && (o.TaxRate > 0 || o.TaxAmount > 0)
            && o.Bill.IsCancelled == false)
             .OrderBy(o => o.Bill.DocDate).ThenBy(o => o.Bill.DocCode)
            .Select(o => new InqueryResult(typeof(BillDetails), o.Id, o.Bill.Id, o.Bill.Id,
            //FOR K1 Exception
            o.Bill.K1GoodsRemoved != null ?
             o.Bill.K1GoodsRemoved.AssessedAmount + o.Bill.DueAmount
                : o.Bill.DueAmount, o.NetAmount)).ToList();
            // Bills whose removed-goods entry has one of these tax descriptions get a row of their
            // own. Its document amount is AssessedAmount plus DueAmount and its item amount is
            // AssessedAmount plus TaxAmount, so assessed 200 with tax 12 gives 212.
            var taxes = new TaxDescription[] { TaxDescription.IM, TaxDescription.TXRE, TaxDescription.IMCG, TaxDescription.IMRE, TaxDescription.TXNC };
            var billss = Session.Query<Bills>()
           .Where(o => o.DocDate <= _ToDate
            && o.DocDate >= _FromDate
            && (CompanyId == Guid.Empty || o.Creditor.Id == CompanyId)
            && o.K1GoodsRemoved != null
            && o.K1GoodsRemoved.TaxCode != null && taxes.Contains(o.K1GoodsRemoved.TaxCode.TaxDescription)
            && (o.K1GoodsRemoved.TaxRate > 0 || o.K1GoodsRemoved.TaxAmount > 0)
            && o.IsCancelled == false)
           .OrderBy(o => o.DocDate).ThenBy(o => o.DocCode)
          .Select(o => new InqueryResult(typeof(Bills), o.Id, o.Id, o.Id,
          //FOR K1 Exception
           o.K1GoodsRemoved.AssessedAmount + o.DueAmount
          , o.K1GoodsRemoved.AssessedAmount + o.K1GoodsRemoved.TaxAmount)).ToList();
            // Past bills, and past APDNs below, filter on TaxDate instead of DocDate. They need a
            // positive DueAmount and a creditor with a GL account, and they use DueAmount for both
            // balances.
            var pbs = Session.Query<PastBills>()
           .Where(o => o.TaxDate <= _ToDate
            && o.TaxDate >= _FromDate
            && (CompanyId == Guid.Empty || o.Creditor.Id == CompanyId) && o.Creditor.GLAccount != null && o.DueAmount > 0
            && o.TaxCode != null
            && (o.TaxRate > 0 || o.TaxTotalAmount > 0)
            && o.IsCancelled == false)
           .OrderBy(o => o.TaxDate).ThenBy(o => o.DocCode)
          .Select(o => new InqueryResult(typeof(PastBills), o.Id, o.Id, o.Id,
          o.DueAmount, o.DueAmount)).ToList();
            // APDN lines follow the bill line query but have no removed-goods adjustment.
            var apdnDetails = Session.Query<APDNDetails>()
           .Where(o => o.APDN.DocDate <= _ToDate
            && o.APDN.DocDate >= _FromDate
            && (CompanyId == Guid.Empty || o.APDN.Creditor.Id == CompanyId)
            && o.GLAccount != null && o.NetAmount > 0
            // Purchase Code
            && o.TaxCode != null                && ((int)o.TaxCode.TaxDescription) != 4
            && (o.TaxRate > 0 || o.TaxAmount > 0)
            && o.APDN.IsCancelled == false)
             .OrderBy(o => o.APDN.DocDate).ThenBy(o => o.APDN.DocCode)
            .Select(o => new InqueryResult(typeof(APDNDetails), o.Id, o.APDN.Id, o.APDN.Id,
            o.APDN.DueAmount, o.NetAmount)).ToList();
            var papdns = Session.Query<PastAPDN>()
           .Where(o => o.TaxDate <= _ToDate
            && o.TaxDate >= _FromDate
            && (CompanyId == Guid.Empty || o.Creditor.Id == CompanyId) && o.Creditor.GLAccount != null && o.DueAmount > 0
            && o.TaxCode != null
            && (o.TaxRate > 0 || o.TaxTotalAmount > 0)
            && o.IsCancelled == false)
           .OrderBy(o => o.TaxDate).ThenBy(o => o.DocCode)
          .Select(o => new InqueryResult(typeof(PastAPDN), o.Id, o.Id, o.Id,
          o.DueAmount, o.DueAmount)).ToList();
            // Journal lines qualify when they have a positive foreign net credit on a GL account
            // with SACode 14. With a company chosen, only the creditor's GL account counts. Their
            // knock-off key is the line id, which matches the journal relief queries grouped by
            // FromJournalDetail.
            var otherDebtors = Session.Query<GL.JournalDetail>()
             .Where(o => o.Journal.DocDate <= _ToDate
            && o.Journal.DocDate >= _FromDate
            && (CompanyId == Guid.Empty || o.GLAccount.Id == creditorGLAccountId)
            && o.GLAccount != null
            && ((int)o.GLAccount.SACode) == 14
            && o.NetCreditForeign > 0
            && o.TaxCode != null
            // Purchase Code
            && ((int)o.TaxCode.TaxDescription) != 4
            && (o.TaxRate > 0 || o.TaxCredit > 0)
            && o.Journal.IsCancelled == false)
             .OrderBy(o => o.Journal.DocDate).ThenBy(o => o.Journal.DocCode)
            .Select(o => new InqueryResult(typeof(GL.JournalDetail), o.Id, o.Journal.Id, o.Id,
            o.NetCreditForeign, o.NetCreditForeign)).ToList();
            // Sources are appended in this order, each already sorted by its own date and code;
            // the combined list is not sorted again.
            var c = billDetails.Concat(billss).Concat(pbs).Concat(apdnDetails).Concat(papdns).Concat(otherDebtors).ToList();
            return c;
        }
    }
}
